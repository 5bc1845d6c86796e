using Xunit;

public class SmokeTests : World
{
    [Fact]
    public void LevelOneIsWon()
    {
        Do("click FlagsClose", "click Level1", "toggle Unit:Archer on");
        for (int i = 1; i <= 5; i++) Do("click Slot" + i);
        Fight();
        Assert.Equal(1, Data.Level);
    }
}
