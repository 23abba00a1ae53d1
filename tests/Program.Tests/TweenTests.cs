/*
 * Checks that Back, Expo and Quartic easings, given time, start 10, change 5 and duration 2,
 * return 10 at time zero and 15 at full duration.
 */
using Xunit;

public class TweenTests
{
    [Fact]
    public void EasingsGoFromStartToStartPlusChange()
    {
        Assert.Equal(10f, Tween.Back.EaseInOut(0, 10, 5, 2, 1.70158f), 3);
        Assert.Equal(15f, Tween.Back.EaseInOut(2, 10, 5, 2, 1.70158f), 3);
        // Early in the curve, Back's in-out easing dips below its start value.
        Assert.True(Tween.Back.EaseInOut(0.2f, 10, 5, 2, 1.70158f) < 10f);
        Assert.Equal(15f, Tween.Back.EaseOut(2, 10, 5, 2, 0), 3);
        Assert.Equal(15f, Tween.Expo.EaseOut(2, 10, 5, 2));
        Assert.Equal(10f, Tween.Quartic.EaseInOut(0, 10, 5, 2), 3);
        Assert.Equal(15f, Tween.Quartic.EaseInOut(2, 10, 5, 2), 3);
    }
}
