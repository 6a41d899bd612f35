/*
 * Runs the viewer's Main through its assembly's entry point, capturing the printout with Logged.
 * It also builds CMaze directly to check that a floor set forms one group with solid outer walls
 * and stairs.
 */
extern alias viewer;
using System;
using System.Linq;
using viewer::MZviewer003;
using Xunit;

public class ViewerTests
{
    [Fact]
    public void StartPrintsEveryFloorOfTheSet()
    {
        string printed = StatusTests.Logged(() => typeof(CMaze).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { "11" } }));
        string[] floors = printed.Split("level ", StringSplitOptions.RemoveEmptyEntries);
        // Level 11 prints the set 10, 11, 12, marking 11 as the current floor.
        Assert.Equal(new string[] { "10", "11 (cur)", "12" }, floors.Select(f => f.Split('\n')[0].TrimEnd()));
        foreach (string f in floors)
        {
            // Each floor prints 41 rows of 41 characters.
            Assert.Equal(41, f.Split('\n', StringSplitOptions.RemoveEmptyEntries).Count(l => l.TrimEnd().Length == 41));
            Assert.Equal(1, f.Count(c => c == 'B'));
            Assert.Equal(1, f.Count(c => c == 'S'));
        }
    }

    [Fact]
    public void FloorsAreOneGroupWithSolidOuterWallAndStairs()
    {
        CMaze mz = new CMaze(66);   //修正前は 67 階の外周にボスの扉ができた
        Assert.Equal(mz.labyrinth.Count, mz.ginf.Count);
        Assert.All(mz.ginf.Values, g => Assert.Equal(mz.MAX_SZ, g.cnt));
        Assert.All(mz.labyrinth, st => Assert.True(MazeTests.OuterWallSolid(st)));
        Assert.True(MazeTests.PairedStairs(mz.labyrinth) > 0);
    }
}
