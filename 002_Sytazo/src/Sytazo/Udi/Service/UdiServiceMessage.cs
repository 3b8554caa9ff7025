/*
 * Base of every message on the hub connection: Parse turns the lines of one received message into
 * a subclass, and each subclass writes itself back as "key: value" lines.
 */
namespace Sytazo.Udi.Service;

public abstract class UdiServiceMessage
{
    public abstract string ToMessageString();

    /// <summary>
    /// Keys are checked in the order request, response, subscribe, unsubscribe, so the first found
    /// decides the type; empty input, an unknown message or any exception, including a subclass
    /// constructor rejecting missing fields, gives null with a warning.
    /// </summary>
    public static UdiServiceMessage? Parse(string[] lines, ILogger? logger)
    {
        if (lines.Length is not 0)
        {
            try
            {
                var dic = new Dictionary<string, string>();

                foreach (var line in lines)
                {
                    var colonIndex = line.IndexOf(':');
                    // Splits at the first colon and skips two characters for ": ", so "code: 200"
                    // gives key "code" and value "200"; a line with no colon throws and the whole
                    // message is dropped. A repeated key keeps its last value.
                    var key = line[..colonIndex];
                    var value = line[(colonIndex + 2)..];
                    if (dic.ContainsKey(key))
                    {
                        logger?.Warn($"Duplicate key {key}. Message string: {String.Join(Environment.NewLine, lines)}");
                    }
                    dic[key] = value;
                }

                if (dic.ContainsKey("request"))
                {
                    return new UdiServiceRequest(dic);
                }
                else if (dic.ContainsKey("response"))
                {
                    return new UdiServiceResponse(dic);
                }
                else if (dic.ContainsKey("subscribe"))
                {
                    return new UdiServiceSubscribe(dic);
                }
                else if (dic.ContainsKey("unsubscribe"))
                {
                    return new UdiServiceUnsubscribe(dic);
                }
                else
                {
                    logger?.Warn($"Unknown message. Message string: {String.Join(Environment.NewLine, lines)}");
                }
            }
            catch (Exception e)
            {
                logger?.Warn($"Parse message failed. Message string: {String.Join(Environment.NewLine, lines)}", e);
            }
        }

        return null;
    }
}
