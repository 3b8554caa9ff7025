using Sytazo.Norvavan.PhotoShows;

namespace Sytazo.IxvaVex.Tests.PhotoShows;

/// <summary>
/// The base of the slideshow's message limiters: one run per gap, later calls merged.
/// </summary>
public class RateLimiterTests
{
    private sealed class Positions(TimeSpan gap, bool flushByTimer) : 限制任务执行频率的类<List<int>>(gap, flushByTimer)
    {
        public List<List<int>> Sent { get; } = new();

        protected override void 真正执行(List<int> 参数)
        {
            lock (Sent)
            {
                Sent.Add(参数);
            }
        }

        protected override List<int> 合并(List<int> 上次合并后的参数, List<int> 正在添加的新参数) => 上次合并后的参数.Concat(正在添加的新参数).ToList();
    }

    [Fact]
    public async Task CallsWithinTheGapAreHeldAndSentTogetherAfterIt()
    {
        var limiter = new Positions(TimeSpan.FromMilliseconds(300), true);

        limiter.执行(new List<int> { 1 });
        await Task.Delay(20);
        limiter.执行(new List<int> { 2 });
        limiter.执行(new List<int> { 3 });

        // Twenty milliseconds are well inside the gap: only the first call has run.
        Assert.Equal(new[] { new List<int> { 1 } }, limiter.Sent);
        await Task.Delay(700);
        Assert.Equal(new[] { new List<int> { 1 }, new List<int> { 2, 3 } }, limiter.Sent);
    }

    [Fact]
    public void AKeyMessageIsSentAtOnceWithWhatWasHeld()
    {
        var limiter = new Positions(TimeSpan.FromSeconds(10), false);

        limiter.执行(new List<int> { 1 });
        limiter.执行(new List<int> { 2 });
        limiter.执行(new List<int> { 3 }, 是否是关键消息: true);

        Assert.Equal(new[] { new List<int> { 1 }, new List<int> { 2, 3 } }, limiter.Sent);
    }

    [Fact]
    public async Task ACallAfterTheGapRunsAtOnce()
    {
        var limiter = new Positions(TimeSpan.FromMilliseconds(50), false);

        limiter.执行(new List<int> { 1 });
        await Task.Delay(150);
        limiter.执行(new List<int> { 2 });

        Assert.Equal(new[] { new List<int> { 1 }, new List<int> { 2 } }, limiter.Sent);
    }
}
