/*
 * Tests CMaze generation: every floor has a solid outer border, boss and start cells in the
 * expected places, and stairs that pair up between consecutive floors. Generation must also be
 * repeatable per level, and rebuilding groups must leave all rooms of a floor reachable. Rooms sit
 * at odd array indices, with walls between them at even indices. The random generator's first
 * outputs are pinned as well.
 */
using System.Collections.Generic;
using MakeMaze;
using MersenneTwisterRandom;
using Xunit;

//エンジンの静的な状態 (オブジェクト, キー, 設定, SaveManager.sd) を共有するので並列にしない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MazeTests
{
    //外周の通路がすべて壁か
    public static bool OuterWallSolid(int[,] st)
    {
        int h = st.GetLength(0), w = st.GetLength(1);
        // Only odd positions along the border are checked, since those face rooms; the even corner
        // posts are skipped.
        for (int x = 1; x < w; x += 2)
            if (st[0, x] != 1 || st[h - 1, x] != 1) return false;
        for (int y = 1; y < h; y += 2)
            if (st[y, 0] != 1 || st[y, w - 1] != 1) return false;
        return true;
    }

    //階段(2)の数を返す。どれも次の階の同じ場所に4がある
    public static int PairedStairs(List<int[,]> floors)
    {
        int n = 0;
        // A 2 on the last floor or a 4 on the first floor would index outside the list and throw,
        // so that failure is caught too.
        for (int i = 0; i < floors.Count; i++)
            for (int y = 1; y < floors[i].GetLength(0); y += 2)
                for (int x = 1; x < floors[i].GetLength(1); x += 2)
                {
                    if (floors[i][y, x] == 2) { n++; Assert.Equal(4, floors[i + 1][y, x]); }
                    if (floors[i][y, x] == 4) Assert.Equal(2, floors[i - 1][y, x]);
                }
        return n;
    }

    [Theory]
    [InlineData(2)]     //1フロアのセット
    [InlineData(12)]    //10..12 の3フロアのセット
    public void FloorsHaveSolidWallsBossStartAndStairs(int lv)
    {
        CMaze mz = new CMaze(lv);
        for (int i = 0; i < mz.labyrinth.Count; i++)
        {
            int[,] st = mz.labyrinth[i];
            Assert.True(OuterWallSolid(st));
            // Room coordinates map to the array as 2p+1, so point (3,5) reads st[11,7]. The boss
            // point of the floor below gives this floor's start cell.
            System.Drawing.Point bp = mz.BossPoint(mz.start_lv + i);
            System.Drawing.Point sp = mz.BossPoint(mz.start_lv + i - 1);
            Assert.Equal(3, st[bp.Y * 2 + 1, bp.X * 2 + 1]);
            Assert.Equal(1, st[sp.Y * 2 + 1, sp.X * 2 + 1]);
        }
        int stairs = PairedStairs(mz.labyrinth);
        // A one-floor set has nothing to pair, so stairs are required only when there are several
        // floors.
        if (mz.labyrinth.Count > 1) Assert.True(stairs > 0);
        Assert.Same(mz.labyrinth[lv - mz.start_lv], mz.cur);
        // Building the same level again must give identical floors.
        Assert.Equal(mz.labyrinth, new CMaze(lv).labyrinth);
    }

    [Fact]
    public void BossWallsLeaveEveryRoomOfTheFloorReachable()
    {
        //レベル23はボス部屋を囲う壁で入口側の147部屋が切り離されていた。最後の壁でグループを作り直す
        CMaze mz = new CMaze(23);
        mz.MakeGroupInfo();
        Assert.All(mz.ginf.Values, g => Assert.Equal(mz.MAX_SZ, g.cnt));
    }

    [Fact]
    public void ConnectRoomFindsAGroupAboveWhoseLeftCellIsTheSameGroup()
    {
        //0 行目の x=1..19 がグループ1、残りはグループ0。グループ0から見てグループ1は上にしかない
        int[,] st = new int[41, 41];
        // Sets row 1, columns 3 through 39.
        for (int x = 1; x < 20; x++) st[1, x * 2 + 1] = 400;
        Dictionary<int, int> reached = new Dictionary<int, int> { { 0, 1 } };
        Assert.Equal(1, new CMaze().ConnectRoom(st, reached, 0));
        // Expects the wall between cell [1,3] and cell [3,3] to be set to 2.
        Assert.Equal(2, st[2, 3]);
    }

    [Fact]
    public void MersenneTwisterGivesMT19937OutputsShiftedByOne()
    {
        MersenneTwister mt = new MersenneTwister(5489);
        // Seed 5489 gives the standard MT19937 outputs, and myNext drops the low bit so the int is
        // never negative.
        Assert.Equal((int)(3499211612u >> 1), mt.myNext());
        Assert.Equal((int)(581869302u >> 1), mt.myNext());
        Assert.Equal((int)(3890346734u >> 1), mt.myNext());
    }
}
