/*
 * Builds JSON text by hand from a LogDataBase, without a serializer. ToJson interpolates each
 * string member through JsonStringFilter, which escapes characters found in a fixed lookup table,
 * and writes numeric members bare. SimpleReporter wraps the single object in array brackets before
 * posting it.
 */
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.DotNet.SimpleEsReporter;

/// <summary>
/// Internal extension class, so log.ToJson() is callable only inside this assembly.
/// </summary>
internal static class SimpleJsonHelper
{
    /// <summary>
    /// 将 LogData 的所有成员序列化为 JSON 类型字符串
    /// </summary>
    /// <param name="logData">LogData</param>
    /// <returns>Json 类型字符串</returns>
    public static string ToJson(this LogDataBase logData)
    {
        // The raw literal uses $$ so single braces stay literal JSON and only {{...}}
        // interpolates. Strings go through JsonStringFilter, while numeric fields are written
        // bare, formatted with the invariant culture so the JSON stays valid in every locale.
        return string.Create(System.Globalization.CultureInfo.InvariantCulture, $$"""

          {
            "uid": "{{JsonStringFilter(logData.UserId)}}",
            "traceId": "{{JsonStringFilter(logData.TraceId)}}",
            "category": "{{JsonStringFilter(logData.Category)}}",
            "category1": "{{JsonStringFilter(logData.Category1)}}",
            "category2": "{{JsonStringFilter(logData.Category2)}}",
            "category3": "{{JsonStringFilter(logData.Category3)}}",
            "category4": "{{JsonStringFilter(logData.Category4)}}",
            "category5": "{{JsonStringFilter(logData.Category5)}}",
            "type1": "{{JsonStringFilter(logData.DataType1)}}",
            "type2": "{{JsonStringFilter(logData.DataType2)}}",
            "type3": "{{JsonStringFilter(logData.DataType3)}}",
            "type4": "{{JsonStringFilter(logData.DataType4)}}",
            "type5": "{{JsonStringFilter(logData.DataType5)}}",
            "type6": "{{JsonStringFilter(logData.DataType6)}}",
            "type7": "{{JsonStringFilter(logData.DataType7)}}",
            "stacktrace": "{{JsonStringFilter(logData.StackTraceMessage)}}",
            "stacktrace_digest": "{{JsonStringFilter(logData.StackTraceDigest)}}",
            "method_digest": "{{JsonStringFilter(logData.MethodDigest)}}",
            "description": "{{JsonStringFilter(logData.Description)}}",
            "message": "{{JsonStringFilter(logData.Message)}}",
            "value": {{logData.NumberValue}},
            "priority": {{logData.Priority}},
            "custom_tags": "{{JsonStringFilter(logData.Tags)}}",
            "localTimestamp": {{logData.LocalTimestamp}},
            "double_value1": {{logData.DoubleValue1}},
            "double_value2": {{logData.DoubleValue2}},
            "double_value3": {{logData.DoubleValue3}},
            "long_value1": {{logData.LongValue1}},
            "long_value2": {{logData.LongValue2}},
            "long_value3": {{logData.LongValue3}},
            "summary": "{{JsonStringFilter(logData.Summary)}}",
            "date_time": "{{JsonStringFilter(logData.DateTime)}}",
            "version": "{{JsonStringFilter(logData.ClientVersion)}}",
            "version_value": {{logData.ClientVersionValue}},
            "mid": "{{JsonStringFilter(logData.MacId)}}",
            "sid": "{{JsonStringFilter(logData.SessionId)}}"
          }
          """);
    }


    /// <summary>
    /// Maps each character that needs escaping to its JSON escape text. For example, a tab becomes
    /// backslash-t and a double quote becomes backslash-quote. Characters absent from the table are
    /// copied unchanged.
    /// </summary>
    private static readonly Dictionary<char, string>
        JsonStringFilterDictionary = new Dictionary<char, string>()
        {
            {'\\', "\\\\"},
            {'\r', @"\r"},
            {'\n', @"\n"},
            {'\t', @"\t"},
            {'\b', @"\b"},
            {'\f', @"\f"},
            {'\"', "\\\""}
        };

    /// <summary>
    ///     Json字串过滤。
    ///     参考： https://stackoverflow.com/questions/6115721/how-to-escape-json-string/55072747#55072747
    /// </summary>
    /// <param name="rawText"></param>
    /// <returns></returns>
    private static string JsonStringFilter(string rawText)
    {
        // Null and empty input both return an empty string, so an unset member such as a null
        // UserId is written as "uid": "" rather than JSON null.
        if (string.IsNullOrEmpty(rawText))
            return string.Empty;

        // Rebuilds the text one character at a time, swapping in the table entry where there is
        // one. Trace: a"b\ gives a, then \", then b, then \\, which yields a\"b\\. The output is
        // never shorter than the input.
        var sb = new System.Text.StringBuilder();
        foreach (var ch in rawText)
            if (JsonStringFilterDictionary.TryGetValue(ch, out var escapedChar))
                sb.Append(escapedChar);
            else
                sb.Append(ch);

        return sb.ToString();
    }
}
