/*
 * Drives Scene through commands and checks the maze build, walking, stairs, gate, entrance and
 * camp. The helpers read DispMaze.gWall, a (2*MAX_Y+1) by (2*MAX_X+1) grid. In that grid cell (x,
 * y) sits at [2y+1, 2x+1] and the passage to a neighbour sits at the index in between. Place turns
 * the player with "left" commands, then writes px and py directly, so a test can start from any
 * chosen cell. Each test uses its own character name because Scene loads a save by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MazeHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests
{
    //dir: 0-上(y+1), 1-左(x-1), 2-下(y-1), 3-右(x+1)
    static readonly int[] DX = { 0, -1, 0, 1 };
    /// <summary>
    /// Up adds one to y; for example, dir 3 (right) gives DX 1 and DY 0.
    /// </summary>
    static readonly int[] DY = { 1, 0, -1, 0 };

    static int Cell(Scene s, int x, int y)
    {
        // Cell (0, 0) is gWall[1, 1]; cell (2, 1) is gWall[3, 5].
        return s.maze.gWall[y * 2 + 1, x * 2 + 1];
    }

    static int Edge(Scene s, int x, int y, int d)
    {
        // The passage from cell (0, 0) to the right is gWall[1, 2]. The tests treat its value as 0
        // for open, 1 for wall and 2 for door.
        return s.maze.gWall[y * 2 + 1 + DY[d], x * 2 + 1 + DX[d]];
    }

    //左回転で向きを変える
    static void Face(Scene s, int d)
    {
        // Each "left" raises dir by one modulo 4, so going from 0 to 3 takes three commands. The
        // assert fails if four turns never reach d.
        for (int i = 0; i < 4 && (int)s.player.dir != d; i++) s.Command("left");
        Assert.Equal(d, (int)s.player.dir);
    }

    //edge の通路を d の向きに抜けて何もないマスへ行けるマスを探し、そこに立たせて向ける
    static void StandBefore(Scene s, int edge, out int x, out int y, out int d)
    {
        // Directions are tried from 3 down, and cells in row order. Both cells must be empty, so
        // stepping through lands on plain floor and opens no dialog.
        for (d = 3; d >= 0; d--)
            for (y = 0; y < s.maze.MAX_Y; y++)
                for (x = 0; x < s.maze.MAX_X; x++)
                {
                    int tx = x + DX[d], ty = y + DY[d];
                    // Targets outside the grid are skipped.
                    if (tx < 0 || ty < 0 || tx >= s.maze.MAX_X || ty >= s.maze.MAX_Y) continue;
                    if (Cell(s, x, y) == 0 && Cell(s, tx, ty) == 0 && Edge(s, x, y, d) == edge)
                    {
                        Place(s, x, y, d);
                        return;
                    }
                }
        throw new Exception("no edge " + edge);
    }

    //隣の何もないマスから (x, y) へ踏み込む
    static void StepOnto(Scene s, int x, int y)
    {
        for (int d = 0; d < 4; d++)
        {
            // (fx, fy) is the cell from which a step in direction d lands on (x, y).
            int fx = x - DX[d], fy = y - DY[d];
            if (fx < 0 || fy < 0 || fx >= s.maze.MAX_X || fy >= s.maze.MAX_Y) continue;
            // The start must be an empty cell and the passage must not be a wall.
            if (Cell(s, fx, fy) != 0 || Edge(s, fx, fy, d) == 1) continue;
            Place(s, fx, fy, d);
            // An open passage is crossed with "up"; a door needs "space", which is how the walking
            // test shows doors behave.
            s.Command(Edge(s, fx, fy, d) == 0 ? "up" : "space");
            return;
        }
        throw new Exception("no way onto " + x + "," + y);
    }

    static void Place(Scene s, int x, int y, int d)
    {
        Face(s, d);
        // The position is written after Face, so the turning commands still run from the old cell.
        s.player.px = x;
        s.player.py = y;
    }

    static bool Visited(Scene s, int f, int x, int y)
    {
        // Entry x of the floor's log holds one bit per y. For example, cell (3, 4) on floor 1 is
        // bit 16 of entry 3.
        return (s.stsWnd.sts._floor_inf_dic[f][x] & (1 << y)) != 0;
    }

    static void Floor(Scene s, int lv)
    {
        // This follows Yes's order: tear down, change the level, then a frame lets DispMaze build
        // the new floor.
        s.maze.ResetReset();
        s.maze.level = lv;
        s.Frame();
    }

    [Fact]
    public void MazeHasAClonePerEdgeAndIsRebuiltOnFloorChange()
    {
        Scene s = new Scene("迷路確認");
        DispMaze m = s.maze;
        string[] kabe = { "noKabe(Clone)", "kabe2(Clone)", "gate2(Clone)" };
        int n = 0;
        // Passages are the entries where i+i2 is odd. kbs holds one clone per passage in row
        // order, named after the template for its value. A 41 by 41 grid has (41*41-1)/2 = 840 of
        // them.
        for (int i = 0; i < m.MAX_Y * 2 + 1; i++)
            for (int i2 = 0; i2 < m.MAX_X * 2 + 1; i2++)
                if (((i + i2) & 1) != 0) Assert.Equal(kabe[m.gWall[i, i2]], m.kbs[n++].name);
        Assert.Equal(840, n);
        for (int y = 0; y < m.MAX_Y; y++)
            for (int x = 0; x < m.MAX_X; x++)
            {
                int c = Cell(s, x, y);
                // yks and tjs hold one clone per cell, 400 each on a 20 by 20 floor, which gives
                // the 800 below.
                Assert.Equal(c == 2 || c == 3 ? "down(Clone)" : "yuka(Clone)", m.yks[y, x].name);
                Assert.Equal(c == 1 || c == 4 ? "down(Clone)" : "yuka(Clone)", m.tjs[y, x].name);
            }
        Assert.Equal(840 + 800 + 2, GameObject.objects.Count(o => o.name.EndsWith("(Clone)")));

        List<GameObject> old = GameObject.objects.Where(o => o.name.EndsWith("(Clone)")).ToList();
        // The dialog is opened by hand in mode 3, taking the "down" path without walking to the
        // stairs.
        s.dialog.mode = 3;
        m.dlg.SetActive(true);
        s.Command("yes");
        Assert.Equal(2, m.level);
        // No clone of floor 1 is left after the rebuild.
        Assert.Empty(old.Intersect(GameObject.objects));
        Assert.Equal(840 + 800 + 2, GameObject.objects.Count(o => o.name.EndsWith("(Clone)")));
        Assert.Equal(new MakeMaze.CMaze(2).cur, m.gWall);

        //列より行が多くても壁をすべて作り、すべて消す
        m.ResetReset();
        // With MAX_X 10 the grid is 41 rows by 21 columns: (41*21-1)/2 = 430 passages, and 200
        // cells twice gives 400.
        m.MAX_X = 10;
        m.level = 3;
        s.Frame();
        Assert.Equal(430 + 400 + 2, GameObject.objects.Count(o => o.name.EndsWith("(Clone)")));
        m.ResetReset();
        Assert.DoesNotContain(GameObject.objects, o => o.name.EndsWith("(Clone)"));
    }

    [Fact]
    public void WalkingTurnsStepsAndLogsVisitedCells()
    {
        Scene s = new Scene("歩行確認");
        s.Command("right");
        // Starting at dir 0, one "right" gives 3 and one "left" brings it back to 0.
        Assert.Equal(3f, s.player.dir);
        s.Command("left");
        Assert.Equal(0f, s.player.dir);

        int x, y, d;
        StandBefore(s, 0, out x, out y, out d);
        Vector3 p = s.player.transform.position;
        s.Command("up");
        Assert.Equal(new int[] { x + DX[d], y + DY[d] }, new int[] { s.player.px, s.player.py });
        // One step moves the transform 4 units along x or z, by DX and DY.
        Assert.Equal(p.x + 4 * DX[d], s.player.transform.position.x, 3);
        Assert.Equal(p.z + 4 * DY[d], s.player.transform.position.z, 3);
        Assert.True(Visited(s, 1, x + DX[d], y + DY[d]));
        s.Command("down");
        Assert.Equal(new int[] { x, y }, new int[] { s.player.px, s.player.py });
        Assert.Equal(p.x, s.player.transform.position.x, 3);

        StandBefore(s, 1, out x, out y, out d);
        // Into a wall, neither "up" nor "space" moves the player.
        s.Command("up");
        s.Command("space");
        Assert.Equal(new int[] { x, y }, new int[] { s.player.px, s.player.py });

        StandBefore(s, 2, out x, out y, out d);
        // At a door, "up" stops and "space" goes through.
        s.Command("up");
        Assert.Equal(new int[] { x, y }, new int[] { s.player.px, s.player.py });
        s.Command("space");
        Assert.Equal(new int[] { x + DX[d], y + DY[d] }, new int[] { s.player.px, s.player.py });
        Assert.True(Visited(s, 1, x + DX[d], y + DY[d]));
    }

    [Fact]
    public void StairsAskToGoDownAndYesChangesFloor()
    {
        Scene s = new Scene("階段確認");
        Floor(s, 10);
        int x = 0, y = 0;
        while (Cell(s, x, y) != 2) if (++x == s.maze.MAX_X) { x = 0; y++; }
        StepOnto(s, x, y);
        Assert.Equal(3, s.dialog.mode);
        float dir = s.player.dir;
        // While the dialog shows, "left" does not turn, and the report carries the message after "
        // | ".
        Assert.Contains("| " + s.dialog.msgText.text, s.Command("left"));
        Assert.Equal(dir, s.player.dir);

        s.Command("no");
        Assert.False(s.maze.dlg.activeSelf);
        // The mode is reset so that mode 3 after the second step proves the dialog opened again.
        s.dialog.mode = 0;
        StepOnto(s, x, y);
        Assert.Equal(3, s.dialog.mode);
        s.Command("yes");
        Assert.False(s.maze.dlg.activeSelf);
        Assert.Equal(11, s.maze.level);
        // The cell that held down stairs on floor 10 holds up stairs (4) on floor 11.
        Assert.Equal(4, Cell(s, x, y));
        Assert.True(Visited(s, 11, x, y));
    }

    [Fact]
    public void GateTurnsALowLevelPlayerBack()
    {
        Scene s = new Scene("門番確認");
        Floor(s, 2);
        // A new character's level is too low for floor 2's boss point, so the step is refused. The
        // player is put back on a neighbouring empty cell with the transform unmoved.
        System.Drawing.Point bp = new MakeMaze.CMaze(2).BossPoint(2);
        Vector3 p = s.player.transform.position;
        StepOnto(s, bp.X, bp.Y);
        Assert.Equal(2, s.dialog.mode);
        Assert.Equal(p.x, s.player.transform.position.x, 3);
        Assert.Equal(p.z, s.player.transform.position.z, 3);
        Assert.NotEqual(new int[] { bp.X, bp.Y }, new int[] { s.player.px, s.player.py });
        Assert.Equal(0, Cell(s, s.player.px, s.player.py));
        float dir = s.player.dir;
        s.Command("left");
        Assert.Equal(dir, s.player.dir);
        // In mode 2, Yes only closes the dialog.
        s.Command("yes");
        Assert.False(s.maze.dlg.activeSelf);
        Assert.Equal(2, s.maze.level);
    }

    [Fact]
    public void EntranceOfFloorOneOpensTheCamp()
    {
        Scene s = new Scene("入口確認");
        // Cell (0, 0) on floor 1 is the entrance, which asks for mode 4.
        StepOnto(s, 0, 0);
        Assert.Equal(4, s.dialog.mode);
        s.Command("yes");
        Assert.False(s.maze.dlg.activeSelf);
        Assert.True(s.maze.cmp.activeSelf);
    }

    [Fact]
    public void CampClosesGoesToTownWithASaveAndQuits()
    {
        string name = "野営確認";
        try
        {
            Scene s = new Scene(name);
            // "c" opens the camp directly, without a dialog.
            s.Command("c");
            Assert.True(s.maze.cmp.activeSelf);
            s.Command("exitcamp");
            Assert.False(s.maze.cmp.activeSelf);

            int x, y, d;
            // One step gives the save a visited cell to check after reloading.
            StandBefore(s, 0, out x, out y, out d);
            s.Command("up");
            s.Command("c");
            s.Command("town");
            Assert.True(s.Ended);
            Assert.Equal("StartScene", SceneManager.loadedScene);
            Assert.Equal("[0123456789][0123456789]" + name, PlayerPrefs.GetString("name"));

            Scene s2 = new Scene(name);
            // The reloaded character is in town (floor 0) but keeps floor 1's log.
            Assert.Equal(0, s2.stsWnd.sts._f);
            Assert.True(Visited(s2, 1, x + DX[d], y + DY[d]));
            s2.Command("c");
            s2.Command("quit");
            Assert.True(Application.quitRequested);
            Assert.True(s2.Ended);
        }
        finally
        {
            // The save is removed even when an assert fails.
            File.Delete(StatusTests.SavePath(name));
        }
    }

    [Fact]
    public void StatusWindowShowsTheNewCellAfterAStep()
    {
        Scene s = new Scene("表示確認");
        int x, y, d;
        StandBefore(s, 0, out x, out y, out d);
        // The step sets a refresh, so the report returned by Command ends with the new status
        // line.
        string shown = s.Command("up");
        string pos = "地下 1 階 (" + (x + DX[d]) + ", " + (y + DY[d]) + ")";
        Assert.EndsWith(pos, s.stsWnd.stsText.text);
        Assert.EndsWith(pos, shown);
    }
}
