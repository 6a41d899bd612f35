/*
 * Builds seeded maze floors for a level and edits them to join their regions. A floor is a 41x41
 * int array. Odd/odd entries are the 20x20 cells, entries between two cells are edges (0 open, 1
 * wall, 2 door), and [0,0] holds the level that seeds the random generators. make1st lays out one
 * floor from several generators and ends with DeleteDoor. Numbering floods cells into groups,
 * MakeGroupInfo sums them into ginf, and singleCorrect, MultiCorrect and Zero open doors between
 * groups, rebuilding ginf between passes. Finally cells are cleared and marked with start, end and
 * floor-link values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MZviewer003
{
    /// <summary>
    /// Holds the floors of one run of levels and the helpers that generate and connect them. Most
    /// methods take a floor array or work on labyrinth and ginf, and assume the layout sized by
    /// MAX_X and MAX_Y.
    /// </summary>
    public class CMaze
    {
        /// <summary>
        /// Floor of the requested level, set last in the constructor. It is one of the arrays in
        /// labyrinth, not a copy, so a change through either reference shows in both.
        /// </summary>
        public int[,] cur;
        /// <summary>
        /// Floors in level order: index i holds level start_lv + i.
        /// </summary>
        public List<int[,]> labyrinth;
        /// <summary>
        /// Floor links found by MultiCorrect: a floor index and an array position. The constructor
        /// marks that cell 2 on the floor and 4 on the next floor. It is only created on the
        /// multi-floor path, so it stays null for a single floor.
        /// </summary>
        public List<Tuple<int, System.Drawing.Point>> kaidan;

        /// <summary>
        /// Group summaries keyed by (floor index, group id). MakeGroupInfo rebuilds it from
        /// scratch, so entries read before a door is opened are stale until it is called again.
        /// </summary>
        public Dictionary< Tuple<int, int> , GRPInfo > ginf;
        /// <summary>
        /// Levels of labyrinth[0] and of the last floor.
        /// </summary>
        public int start_lv;
        public int end_lv;

        /// <summary>
        /// Maps a level to (floor count, first level of its band). Bands are 0-3 with one floor,
        /// 4-9 with two, 10-18 with three, 19-30 with four, and 31 up with five. The constructor
        /// cuts each band into runs of that count, counted from the band start. For example, level
        /// 12 in (3,10) lands in the run 10..12, and level 40 in (5,31) lands in 36..40.
        /// </summary>
        public Tuple<int, int> calcu(int _lv)
        {
            if (_lv < 4) return new Tuple<int, int>(1, 0);
            else if (_lv < 10) return new Tuple<int, int>(2, 4);
            else if (_lv < 19) return new Tuple<int, int>(3, 10);
            else if (_lv < 31) return new Tuple<int, int>(4, 19);
            else return new Tuple<int, int>(5, 31);
        }
        /// <summary>
        /// Grid size in cells. Floor arrays are size*2+1 so that edges fit between and around the
        /// cells. Several loops use MAX_X for the Y range as well, so the two must stay equal.
        /// Shikitsume also needs both to be even.
        /// </summary>
        public int MAX_X = 20;
        public int MAX_Y = 20;
        /// <summary>
        /// Equals MAX_X*MAX_Y but is not derived from them, so it must be changed together with
        /// them. Cells hold group*MAX_SZ + wave number, so value/MAX_SZ is the group and
        /// value%MAX_SZ the wave: 805 is group 2, wave 5. Zero treats cnt == MAX_SZ as a group
        /// covering the whole floor.
        /// </summary>
        public int MAX_SZ = 400;
        /// <summary>
        /// Room count for mode1 and mode4: the first RM/2 rooms avoid overlap. mode1 also uses RM
        /// itself as the id of its long strips.
        /// </summary>
        public int RM = 70;
        /// <summary>
        /// Upper bound for room sides. mode1 and mode4 draw sides of 1..RS, and the overlapping
        /// second half of mode1 uses 1..RS-1.
        /// </summary>
        public int RS = 7;

        /// <summary>
        /// Leaves labyrinth and ginf null. MakeGroupInfo and the multi-floor correctors read
        /// labyrinth, so it must be set before calling them.
        /// </summary>
        public CMaze()
        {
        }

        /// <summary>
        /// Summary of one connected group on one floor, filled by MakeGroupInfoSub: cnt cells, plus
        /// the cells with the lowest and highest flood values in array coordinates. After Numbering
        /// mode 2 the start is the flood seed with value 1, so end_val - start_val is the step
        /// count from start to end.
        /// </summary>
        public class GRPInfo
        {
            public System.Drawing.Point start;
            public int start_val;
            public System.Drawing.Point end;
            public int end_val;
            public int cnt;
            public int floor;
            /// <summary>
            /// Fixed-width line for listing groups, e.g. "( 0) cnt: 12 s:( 3, 5)&lt; 1&gt; e:( 9,
            /// 5)&lt; 7&gt;". Positions are array coordinates and the values are wave numbers.
            /// </summary>
            public override string ToString()
            {
                return
                    "(" + floor.ToString().PadLeft(2, ' ') + ") " +
                    "cnt:" + cnt.ToString().PadLeft(3, ' ') + " " +
                    "s:(" + start.X.ToString().PadLeft(2, ' ') + ","  + start.Y.ToString().PadLeft(2, ' ')+ ")" +
                    "<" + start_val.ToString().PadLeft(2, ' ') + "> " +
                    "e:(" + end.X.ToString().PadLeft(2, ' ') + ","  + end.Y.ToString().PadLeft(2, ' ') + ")" +
                    "<" + end_val.ToString().PadLeft(2, ' ') + ">";
            }
        }

        /// <summary>
        /// Rebuilds ginf for all floors. Numbering mode 2 overwrites every cell with group and wave
        /// numbers, so any cell marks are lost and the floors must be in their edge-only state.
        /// Doors do not stop the mode-2 flood, so ginf.Count equals labyrinth.Count exactly when
        /// every floor is a single group.
        /// </summary>
        public void MakeGroupInfo()
        {
            ginf = new Dictionary<Tuple<int, int>, GRPInfo>();
            for (int i = 0; i < labyrinth.Count; i++)
            {
                Numbering(labyrinth[i],99);
                Numbering(labyrinth[i],2);
                MakeGroupInfoSub(labyrinth[i], i);
            }
        }

        /// <summary>
        /// Builds the run of floors that contains level lv and connects them, taking one path for
        /// single-floor bands and another for multi-floor bands.
        /// </summary>
        public CMaze(int lv)
        {
            int i;
            var lvSet = calcu(lv);   // 適当

            labyrinth = new List<int[,]>();

            // choice is lv's position inside its run. Example: lv = 7 gives (2,4) and choice = 3 %
            // 2 = 1. So levels 6 and 7 are built, start_lv = 6, end_lv = 7, and cur becomes
            // labyrinth[1].
            int choice = (lv - lvSet.Item2) % lvSet.Item1;
            for (i = 0; i < lvSet.Item1; i++)
            {
                // Each floor is generated on its own from its level. Links between floors are only
                // added afterwards.
                labyrinth.Add(make1st(lv - choice + i));
            }
            start_lv = lv - choice;
            end_lv = lv - choice + lvSet.Item1 - 1;

            // ginf must be current before the correctors run, because they act on each group's
            // start and end cells.
            MakeGroupInfo();
            if (lvSet.Item1 == 1)
            {
                // The first try opens one door from each group's end cell toward another group.
                // singleCorrect rebuilds ginf, so the count check below sees its result. The
                // second try uses start cells, and singleCorrect2 then joins every pair of
                // neighbouring groups.
                singleCorrect(labyrinth[0], 0);
                if (ginf.Count != 1)
                    singleCorrect(labyrinth[0], 1);
                if (ginf.Count != 1)
                    singleCorrect2(labyrinth[0]);
                // Wipes the group numbers so that every cell is 0 except the two marks set next.
                Numbering(labyrinth[0], 99);
                // The end is this level's BossPoint and the start is the previous level's, so a
                // level starts where the level below it ended. BossPoint returns cell coordinates,
                // hence the *2+1.
                System.Drawing.Point ep = BossPoint(lv);
                System.Drawing.Point sp = BossPoint(lv - 1);
                labyrinth[0][ep.Y * 2 + 1, ep.X * 2 + 1] = 3;
                labyrinth[0][sp.Y * 2 + 1, sp.X * 2 + 1] = 1;
            }
            else
            {   // マルチフロア、てん
                kaidan = new List<Tuple<int, System.Drawing.Point>>();
                // MultiCorrect picks links and opens doors across groups. Zero then loops until
                // every floor is one group, which also rejoins the end cells that MultiCorrect
                // walled in.
                MultiCorrect();
                Zero();
                for (i = 0; i < lvSet.Item1; i++)
                {
                    // Same clearing and start/end marking as the single-floor case, done per
                    // floor.
                    Numbering(labyrinth[i], 99);
                    System.Drawing.Point ep = BossPoint(lv - choice + i);
                    System.Drawing.Point sp = BossPoint(lv - choice + i - 1);
                    labyrinth[i][ep.Y * 2 + 1, ep.X * 2 + 1] = 3;
                    labyrinth[i][sp.Y * 2 + 1, sp.X * 2 + 1] = 1;
                }
                i = 0;
                // Links are marked after the start and end marks, so a link on the same cell would
                // replace them. MultiCorrect only takes link cells more than 6 array positions
                // from those points.
                foreach (var x in kaidan)
                {
                    // Entries on the last floor are skipped, since there is no next floor to mark
                    // with 4.
                    if (x.Item1 != lvSet.Item1-1)
                    {
                        labyrinth[x.Item1][x.Item2.Y, x.Item2.X] = 2;
                        labyrinth[x.Item1+1][x.Item2.Y, x.Item2.X] = 4;
                    }
                }
            }
            // choice is in 0..count-1, so this is the floor of the requested level itself.
            cur = labyrinth[choice];
        }

        public void MultiCorrect()
        {
            int i;
            // Seeded from the level stored in labyrinth[0][0,0].
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(labyrinth[0][0, 0]);
            System.Drawing.Point[] s_points = new System.Drawing.Point[5];
            System.Drawing.Point[] e_points = new System.Drawing.Point[5];
            // e_points[i] is floor i's end and s_points[i] its start, both in array positions.
            // s_points[i+1] equals e_points[i], since both come from BossPoint(start_lv + i). Both
            // arrays have 5 slots, the largest floor count calcu returns.
            int lv = this.start_lv;
            for (i = 0; i < this.labyrinth.Count; i++)
            {
                e_points[i] = this.BossPoint(lv);
                e_points[i] = new System.Drawing.Point(e_points[i].X * 2 + 1, e_points[i].Y * 2 + 1);
                s_points[i] = this.BossPoint(lv - 1);
                s_points[i] = new System.Drawing.Point(s_points[i].X * 2 + 1, s_points[i].Y * 2 + 1);
                lv++;
            }

            // Small groups (10 cells or fewer) get one try at a door. A random edge next to their
            // start or end cell is picked and becomes a door only if it is a wall. A pick that
            // lands on an open edge or a door is simply lost.
            foreach (var q in this.ginf)
            {
                if (q.Value.cnt <= 10)
                {
                    List<System.Drawing.Point> qc = new List<System.Drawing.Point>();
                    // Border edges are left out. A cell can touch the border on at most one side
                    // per axis, so qc always has at least two entries and the modulo below never
                    // divides by zero. The Y bounds use MAX_X, which works because the grid is
                    // square.
                    if (q.Value.start.X != 1) qc.Add(new System.Drawing.Point(q.Value.start.X - 1, q.Value.start.Y));
                    if (q.Value.start.X != MAX_X * 2 - 1) qc.Add(new System.Drawing.Point(q.Value.start.X + 1, q.Value.start.Y));
                    if (q.Value.start.Y != 1) qc.Add(new System.Drawing.Point(q.Value.start.X, q.Value.start.Y - 1));
                    if (q.Value.start.Y != MAX_X * 2 - 1) qc.Add(new System.Drawing.Point(q.Value.start.X, q.Value.start.Y + 1));
                    if (q.Value.end.X != 1) qc.Add(new System.Drawing.Point(q.Value.end.X - 1, q.Value.end.Y));
                    if (q.Value.end.X != MAX_X * 2 - 1) qc.Add(new System.Drawing.Point(q.Value.end.X + 1, q.Value.end.Y));
                    if (q.Value.end.Y != 1) qc.Add(new System.Drawing.Point(q.Value.end.X, q.Value.end.Y - 1));
                    if (q.Value.end.Y != MAX_X * 2 - 1) qc.Add(new System.Drawing.Point(q.Value.end.X, q.Value.end.Y + 1));
                    int a = mt.myNext() % qc.Count;
                    if (this.labyrinth[q.Value.floor][qc[a].Y, qc[a].X] == 1)
                    {
                        this.labyrinth[q.Value.floor][qc[a].Y, qc[a].X] = 2;
                    }
                }
            }
            // Regroups so that the link search sees the doors just opened.
            this.MakeGroupInfo();

            this.kaidan = new List<Tuple<int, System.Drawing.Point>>();
            // A group on floor f yields two link cells, its start and end. This needs a path of at
            // least MAX_X/4 = 5 steps between them and both cells more than 6 positions from the
            // nearby start and end points. The two positions must also lie in different groups on
            // floor f+1, so the pair of links leads into two separate groups there.
            foreach (var q in this.ginf)
            {
                if (q.Value.floor != this.labyrinth.Count - 1)
                {
                    if (q.Value.end_val - q.Value.start_val >= this.MAX_X / 4 &&
                        !AroundPoint(e_points[q.Value.floor], q.Value.start, 6) &&
                        !AroundPoint(e_points[q.Value.floor + 1], q.Value.start, 6) &&
                        !AroundPoint(s_points[q.Value.floor], q.Value.start, 6) &&

                        !AroundPoint(e_points[q.Value.floor], q.Value.end, 6) &&
                        !AroundPoint(e_points[q.Value.floor + 1], q.Value.end, 6) &&
                        !AroundPoint(s_points[q.Value.floor], q.Value.end, 6))
                    {
                        int d, f;
                        // Group ids on the next floor, read from the numbering MakeGroupInfo left
                        // in its cells.
                        d = labyrinth[q.Value.floor + 1][q.Value.start.Y, q.Value.start.X] / MAX_SZ;
                        f = labyrinth[q.Value.floor + 1][q.Value.end.Y, q.Value.end.X] / MAX_SZ;
                        if (d != f)
                        {
                            // Tuple and Point compare by value, so Contains finds an earlier link
                            // from floor f-1 at the same position. That cell would already take
                            // the 4 mark from below, so it is not used again. Such entries are
                            // only found if floor f-1 was enumerated first.
                            if (!kaidan.Contains(new Tuple<int, System.Drawing.Point>(q.Value.floor - 1, q.Value.start)))
                                kaidan.Add(new Tuple<int, System.Drawing.Point>(q.Value.floor, q.Value.start));
                            if (!kaidan.Contains(new Tuple<int, System.Drawing.Point>(q.Value.floor - 1, q.Value.end)))
                                kaidan.Add(new Tuple<int, System.Drawing.Point>(q.Value.floor, q.Value.end));
                        }
                    }
                }
            }
            // Per floor, the groups are visited in cell order. Each group not yet reached opens
            // one edge through ConnectRoom, and the neighbour it joined is recorded as reached
            // too. Group ids come from the last MakeGroupInfo and are not refreshed during the
            // pass.
            for (i = 0; i < this.labyrinth.Count; i++)
            {
                Dictionary<int, int> reached;
                int grp, other, y, xx;
                reached = new Dictionary<int, int>();
                grp = this.labyrinth[i][s_points[i].Y, s_points[i].X] / this.MAX_SZ;
                // The start cell's group counts as reached from the outset, so it never opens an
                // edge of its own in this pass.
                reached.Add(grp, 1);
                for (y = 0; y < this.MAX_Y; y++)
                {
                    for (xx = 0; xx < this.MAX_X; xx++)
                    {
                        grp = this.labyrinth[i][y * 2 + 1, xx * 2 + 1] / this.MAX_SZ;
                        if (!reached.ContainsKey(grp))
                        {
                            reached.Add(grp, 1);
                            other = this.ConnectRoom(this.labyrinth[i], reached, grp);
                            // Marking the joined neighbour as reached stops it from opening a
                            // second edge when the scan gets to its cells.
                            if (other != -1)
                            {
                                if (!reached.ContainsKey(other))
                                    reached.Add(other, 1);
                            }
                        }
                    }
                }
                lv++;
            }

            // Repeats the pass on fresh groups until every floor is one group (ginf.Count equals
            // the floor count) or tryit reaches 10. The test comes before the increment check, so
            // the pass runs at most nine more times and ginf is current whenever the loop exits.
            int tryit = 0;
            while (true)
            {
                this.MakeGroupInfo();
                if (ginf.Count == labyrinth.Count) break;
                if (++tryit >= 10) break;
                for (i = 0; i < this.labyrinth.Count; i++)
                {
                    Dictionary<int, int> reached;
                    int grp, other, y, xx;
                    reached = new Dictionary<int, int>();
                    grp = this.labyrinth[i][s_points[i].Y, s_points[i].X] / this.MAX_SZ;
                    reached.Add(grp, 1);
                    for (y = 0; y < this.MAX_Y; y++)
                    {
                        for (xx = 0; xx < this.MAX_X; xx++)
                        {
                            grp = this.labyrinth[i][y * 2 + 1, xx * 2 + 1] / this.MAX_SZ;
                            if (!reached.ContainsKey(grp))
                            {
                                reached.Add(grp, 1);
                                other = this.ConnectRoom(this.labyrinth[i], reached, grp);
                                if (other != -1)
                                {
                                    if (!reached.ContainsKey(other))
                                        reached.Add(other,1);
                                }
                            }
                        }
                    }
                    lv++;
                }
            }

            List<System.Drawing.Point> checks;
            for (i = 0; i < this.labyrinth.Count; i++)
            {
                // Walls in every floor's end cell on all four sides. This can split groups again,
                // which is why the constructor runs Zero afterwards.
                this.labyrinth[i][e_points[i].Y + 1, e_points[i].X] = 1;
                this.labyrinth[i][e_points[i].Y - 1, e_points[i].X] = 1;
                this.labyrinth[i][e_points[i].Y, e_points[i].X + 1] = 1;
                this.labyrinth[i][e_points[i].Y, e_points[i].X - 1] = 1;
            }

            // One non-border side of each end cell then becomes a door, so the end is entered
            // through exactly one door. As with qc, checks always holds at least two entries.
            for (i = 0; i < this.labyrinth.Count; i++)
            {
                checks = new List<System.Drawing.Point>();
                if (e_points[i].X != 1) checks.Add(new System.Drawing.Point(e_points[i].X - 1, e_points[i].Y));
                if (e_points[i].X != MAX_X * 2 - 1) checks.Add(new System.Drawing.Point(e_points[i].X + 1, e_points[i].Y));
                if (e_points[i].Y != 1) checks.Add(new System.Drawing.Point(e_points[i].X, e_points[i].Y - 1));
                if (e_points[i].Y != MAX_Y * 2 - 1) checks.Add(new System.Drawing.Point(e_points[i].X, e_points[i].Y + 1));
                int pick = mt.myNext() % checks.Count;
                this.labyrinth[i][checks[pick].Y, checks[pick].X] = 2;
            }
        }

        /// <summary>
        /// Alternative link search. Group start or end cells with no wall to another group become
        /// link candidates, and those far enough from the start and end points are appended to
        /// kaidan. Otherwise one wall from such a cell into another group becomes a door. It needs
        /// kaidan to exist, and ends with Zero and a fresh MakeGroupInfo.
        /// </summary>
        public void MultiCorrect2()
        {
            List<System.Drawing.Point> pl;
            int i;
            MersenneTwisterRandom.MersenneTwister mtr = new MersenneTwisterRandom.MersenneTwister(labyrinth[0][0, 0]);
            System.Drawing.Point[] s_points = new System.Drawing.Point[5];
            System.Drawing.Point[] e_points = new System.Drawing.Point[5];
            int lv = this.start_lv;
            for (i = 0; i < this.labyrinth.Count; i++)
            {
                e_points[i] = this.BossPoint(lv);
                e_points[i] = new System.Drawing.Point(e_points[i].X * 2 + 1, e_points[i].Y * 2 + 1);
                s_points[i] = this.BossPoint(lv - 1);
                s_points[i] = new System.Drawing.Point(s_points[i].X * 2 + 1, s_points[i].Y * 2 + 1);
                lv++;
            }

            var cands = new List<Tuple<int, System.Drawing.Point>>();

            foreach (var q in ginf)
            {
                System.Drawing.Point p = q.Value.start;
                // row and col guard the bounds for the up/down and left/right checks.
                int row = (p.Y - 1) / 2, col = (p.X - 1) / 2;
                // val is the group of this cell. A side counts when its edge is a wall and the
                // cell beyond it belongs to another group; pl collects those edges.
                int val = labyrinth[q.Value.floor][p.Y, p.X] / MAX_SZ;
                pl = new List<System.Drawing.Point>();
                int ct = 0;
                // ct starts at 1 on the last floor, so no cell there becomes a candidate. The
                // candidate filter below reads e_points[floor + 1], and the last floor has no next
                // floor.
                if (q.Value.floor == labyrinth.Count - 1) ct = 1;
                if (row != 0)
                {
                    // up
                    if (labyrinth[q.Value.floor][p.Y - 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y - 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y - 1));
                    }
                }
                if (row != MAX_Y - 1)
                {
                    // down
                    if ( labyrinth[q.Value.floor][p.Y + 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y + 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y + 1));
                    }
                }
                if (col != 0)
                {
                    // left
                    if (labyrinth[q.Value.floor][p.Y, p.X - 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X - 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X - 1, p.Y));
                    }
                }
                if (col != MAX_X - 1)
                {
                    // right
                    if (labyrinth[q.Value.floor][p.Y, p.X + 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X + 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X + 1, p.Y));
                    }
                }
                // A start cell with no such wall becomes a candidate, and ct is set to 1 before
                // the end cell adds its own sides.
                if (ct == 0)
                {
                    cands.Add(new Tuple<int, System.Drawing.Point>(q.Value.floor, q.Value.start));
                    ct = 1;
                }

                // The end cell is checked the same way, adding to the same ct and pl.
                p = q.Value.end;
                row = (p.Y - 1) / 2; col = (p.X - 1) / 2;
                val = labyrinth[q.Value.floor][p.Y, p.X] / MAX_SZ;
                if (row != 0)
                {
                    if (labyrinth[q.Value.floor][p.Y - 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y - 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y - 1));
                    }
                }
                if (row != MAX_Y - 1)
                {
                    if (labyrinth[q.Value.floor][p.Y + 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y + 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y + 1));
                    }
                }
                if (col != 0)
                {
                    if (labyrinth[q.Value.floor][p.Y, p.X - 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X - 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X - 1, p.Y));
                    }
                }
                if (col != MAX_X - 1)
                {
                    if (labyrinth[q.Value.floor][p.Y, p.X + 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X + 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X + 1, p.Y));
                    }
                }
                if (ct == 0)
                {
                    cands.Add(new Tuple<int, System.Drawing.Point>(q.Value.floor, q.Value.end));
                }
                else if (pl.Count != 0)
                {
                    // One wall from either cell is picked at random and made a door, giving the
                    // group one more way into a neighbour.
                    int a = mtr.myNext() % pl.Count;
                    labyrinth[q.Value.floor][pl[a].Y, pl[a].X] = 2;
                }
            }
            // Regroups and runs the same pass on the new groups. cands keeps the entries of both
            // passes, so a cell may appear in it twice.
            this.MakeGroupInfo();
            foreach (var q in ginf)
            {
                System.Drawing.Point p = q.Value.start;
                int row = (p.Y - 1) / 2, col = (p.X - 1) / 2;
                int val = labyrinth[q.Value.floor][p.Y, p.X] / MAX_SZ;
                pl = new List<System.Drawing.Point>();
                int ct = 0;
                if (q.Value.floor == labyrinth.Count - 1) ct = 1;
                if (row != 0)
                {
                    // up
                    if (labyrinth[q.Value.floor][p.Y - 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y - 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y - 1));
                    }
                }
                if (row != MAX_Y - 1)
                {
                    // down
                    if (labyrinth[q.Value.floor][p.Y + 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y + 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y + 1));
                    }
                }
                if (col != 0)
                {
                    // left
                    if (labyrinth[q.Value.floor][p.Y, p.X - 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X - 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X - 1, p.Y));
                    }
                }
                if (col != MAX_X - 1)
                {
                    // right
                    if (labyrinth[q.Value.floor][p.Y, p.X + 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X + 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X + 1, p.Y));
                    }
                }
                if (ct == 0)
                {
                    cands.Add(new Tuple<int, System.Drawing.Point>(q.Value.floor, q.Value.start));
                    ct = 1;
                }

                p = q.Value.end;
                row = (p.Y - 1) / 2; col = (p.X - 1) / 2;
                val = labyrinth[q.Value.floor][p.Y, p.X] / MAX_SZ;
                if (row != 0)
                {
                    if (labyrinth[q.Value.floor][p.Y - 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y - 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y - 1));
                    }
                }
                if (row != MAX_Y - 1)
                {
                    if (labyrinth[q.Value.floor][p.Y + 1, p.X] == 1 &&
                        labyrinth[q.Value.floor][p.Y + 2, p.X] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X, p.Y + 1));
                    }
                }
                if (col != 0)
                {
                    if (labyrinth[q.Value.floor][p.Y, p.X - 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X - 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X - 1, p.Y));
                    }
                }
                if (col != MAX_X - 1)
                {
                    if (labyrinth[q.Value.floor][p.Y, p.X + 1] == 1 &&
                        labyrinth[q.Value.floor][p.Y, p.X + 2] / MAX_SZ != val)
                    {
                        ct += 1;
                        pl.Add(new System.Drawing.Point(p.X + 1, p.Y));
                    }
                }
                if (ct == 0)
                {
                    cands.Add(new Tuple<int, System.Drawing.Point>(q.Value.floor, q.Value.end));
                }
                else if (pl.Count != 0)
                {
                    int a = mtr.myNext() % pl.Count;
                    labyrinth[q.Value.floor][pl[a].Y, pl[a].X] = 2;

                }
            }
            // Candidates within 2 positions (one cell) of the floor's end, the next floor's end or
            // the floor's start are dropped.
            foreach (var c in cands)
            {
                if (!AroundPoint(e_points[c.Item1], c.Item2, 2) &&
                    !AroundPoint(e_points[c.Item1 + 1], c.Item2, 2) &&
                    !AroundPoint(s_points[c.Item1], c.Item2, 2))
                    kaidan.Add(c);
            }

            
            // Zero joins whatever is still split, then ginf is rebuilt for the joined floors.
            Zero();
            MakeGroupInfo();
        }
        /// <summary>
        /// Loops until every group covers all MAX_SZ cells, that is, until each floor is one group.
        /// In each round, every smaller group collects the left sides of its cells that are walls
        /// to another group and turns one at random into a door. Group ids come from that round's
        /// MakeGroupInfo and are not refreshed within the round. The generator is created once, so
        /// each round draws new numbers.
        /// </summary>
        public void Zero()
        {
            List<System.Drawing.Point> checks;
            int y, x, grp;
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(labyrinth[0][0, 0]);
            while (true)
            {
                this.MakeGroupInfo();

                bool chk = true;
                foreach (var q in ginf)
                {
                    // With 20x20 = 400 cells, cnt == MAX_SZ means the group fills the whole floor.
                    if (q.Value.cnt != MAX_SZ)
                    {
                        chk = false;
                        break;
                    }
                }
                if (chk)
                {
                    break;
                }
                foreach (var w in ginf)
                {
                    if (w.Value.cnt != MAX_SZ)
                    {
                        checks = new List<System.Drawing.Point>();
                        grp = w.Key.Item2;
                        for (y = 0; y < MAX_Y; y++)
                        {
                            // x starts at 1 because column 0 has no cell to its left.
                            for (x = 1; x < MAX_X; x++)
                            {
                                if (labyrinth[w.Value.floor][y * 2 + 1, x * 2 + 1] / MAX_SZ == grp)
                                {
                                    // The left edge must be a wall (1), not a door, and the cell
                                    // two positions to the left must be in another group. Only
                                    // such left edges are ever opened here.
                                    if (labyrinth[w.Value.floor][y * 2 + 1, x * 2 + 1 - 1] == 1)
                                        if (labyrinth[w.Value.floor][y * 2 + 1, x * 2 + 1 - 2] / MAX_SZ != grp)
                                            checks.Add(new System.Drawing.Point(x * 2 + 1 - 1, y * 2 + 1));
                                }
                            }
                        }
                        if (checks.Count != 0)
                        {
                            int a = mt.myNext() % checks.Count;
                            labyrinth[w.Value.floor][checks[a].Y, checks[a].X] = 2;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens one edge between the group and a neighbouring group, and returns that neighbour's
        /// id, or -1 if there is none. A group not yet in reached is preferred over one already reached.
        /// Only the left and upper sides of each cell are checked. The edge is set to 2 whatever it
        /// held before.
        /// </summary>
        public int ConnectRoom(int[,] st, Dictionary<int,int> reached, int group)
        {
            int x, y, grp;
            List<Tuple<int, System.Drawing.Point>> toReached = new List<Tuple<int, System.Drawing.Point>>();
            List<Tuple<int, System.Drawing.Point>> toNew = new List<Tuple<int, System.Drawing.Point>>();
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    // Groups are matched by value/MAX_SZ, so the floor must hold current Numbering
                    // results.
                    grp = st[y * 2 + 1, x * 2 + 1] / MAX_SZ;
                    if (group == grp)
                    {
                        if (x != 0)
                        {
                            grp = st[y * 2 + 1, (x - 1) * 2 + 1] / MAX_SZ;
                            // Both sides in the same group need no edge; the upper side is still
                            // tested below.
                            if (grp != group)
                            {
                                if (reached.ContainsKey(grp))
                                {
                                    toReached.Add(new Tuple<int, System.Drawing.Point>(grp, new System.Drawing.Point(x * 2 + 1 - 1, y * 2 + 1)));
                                }
                                else
                                {
                                    toNew.Add(new Tuple<int, System.Drawing.Point>(grp, new System.Drawing.Point(x * 2 + 1 - 1, y * 2 + 1)));
                                }
                            }
                        }
                        if (y != 0)
                        {
                            grp = st[(y - 1) * 2 + 1, x * 2 + 1] / MAX_SZ;
                            if (grp != group)
                            {
                                if (reached.ContainsKey(grp))
                                {
                                    toReached.Add(new Tuple<int, System.Drawing.Point>(grp, new System.Drawing.Point(x * 2 + 1, y * 2 + 1 - 1)));
                                }
                                else
                                {
                                    toNew.Add(new Tuple<int, System.Drawing.Point>(grp, new System.Drawing.Point(x * 2 + 1, y * 2 + 1 - 1)));
                                }
                            }
                        }
                    }
                }
            }
            // Only the first entry in row-major order is used, not a random one.
            if (toNew.Count != 0)
            {
                st[toNew[0].Item2.Y, toNew[0].Item2.X] = 2;
                return toNew[0].Item1;
            }
            if (toReached.Count != 0)
            {
                st[toReached[0].Item2.Y, toReached[0].Item2.X] = 2;
                return toReached[0].Item1;
            }
            return -1;
        }
        /// <summary>
        /// True when b lies in the square of half-width range around a, borders included. In array
        /// positions range 6 spans three cells: for a = (11,11), both b.X and b.Y must be in 5..17.
        /// </summary>
        public bool AroundPoint(System.Drawing.Point a, System.Drawing.Point b, int range)
        {
            if (a.X - range <= b.X && b.X <= a.X + range)
            {
                if (a.Y - range <= b.Y && b.Y <= a.Y + range)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives each pair of neighbouring groups one new door, drawn at random from the walls they
        /// share. Cells next to each other in different mode-2 groups are always split by a wall,
        /// so every neighbouring pair is found here. Once each pair has a door, the floor is one
        /// region. The cells must hold current group numbers, and ginf is not rebuilt here.
        /// </summary>
        public void singleCorrect2(int[,] _st)
        {
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_st[0, 0]);
            // Keyed by the pair (smaller id, larger id), so A|B and B|A land in one list.
            Dictionary< Tuple<int,int>, List<System.Drawing.Point> > walls = new Dictionary<Tuple<int, int>, List<System.Drawing.Point>>();
            int x,y,grp;
            List<System.Drawing.Point> list;
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    grp = _st[y * 2 + 1, x * 2 + 1] / MAX_SZ;
                    // Only left and upper sides are read, which still visits every shared edge
                    // once.
                    if (x != 0)
                    {
                        if (_st[y * 2 + 1, x * 2 + 1 - 1] == 1)
                        {
                            int other = _st[y * 2 + 1, (x - 1) * 2 + 1] / MAX_SZ;
                            if (grp != other)
                            {
                                // The (smaller, larger) key puts A|B and B|A into one list.
                                Tuple<int, int> pair = new Tuple<int, int>(Math.Min(grp, other), Math.Max(grp, other));
                                if (walls.ContainsKey(pair))
                                {
                                    walls[pair].Add(new System.Drawing.Point(x * 2 + 1 - 1, y * 2 + 1));
                                }
                                else
                                {
                                    list = new List<System.Drawing.Point>() { new System.Drawing.Point(x * 2 + 1 - 1, y * 2 + 1) };
                                    walls.Add(pair, list);
                                }
                            }
                        }
                    }
                    if (y != 0)
                    {
                        if (_st[y * 2 + 1 - 1, x * 2 + 1] == 1)
                        {
                            int other = _st[(y - 1) * 2 + 1, x * 2 + 1] / MAX_SZ;
                            if (grp != other)
                            {
                                Tuple<int, int> pair = new Tuple<int, int>(Math.Min(grp, other), Math.Max(grp, other));
                                if (walls.ContainsKey(pair))
                                {
                                    walls[pair].Add(new System.Drawing.Point(x * 2 + 1, y * 2 + 1 - 1));
                                }
                                else
                                {
                                    list = new List<System.Drawing.Point>() { new System.Drawing.Point(x * 2 + 1, y * 2 + 1 - 1) };
                                    walls.Add(pair, list);
                                }
                            }
                        }
                    }
                }
            }
            foreach (var q in walls)
            {
                System.Drawing.Point door;
                door = q.Value[mt.myNext() % q.Value.Count];
                _st[door.Y, door.X] = 2;
            }

        }
        /// <summary>
        /// Opens at most one door per group, at its end cell when cmc is 0 or its start cell when
        /// cmc is 1. Among the sides whose next cell is in another group, one is picked and set to
        /// 2. Under mode-2 numbering such a side is a wall, so the door joins cells of two
        /// different groups. cmc is added to the seed so the two passes draw differently, and ginf
        /// is rebuilt at the end.
        /// </summary>
        public void singleCorrect(int[,] _st,int cmc)
        {
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_st[0,0] + cmc);
            foreach (var q in ginf)
            {
                System.Drawing.Point wkp;
                wkp = q.Value.start;
                int above, below, left, right, cell;
                if (cmc == 0) wkp = q.Value.end;
                cell = _st[wkp.Y, wkp.X];
                // -1 marks a side on the grid border. Cell values are positive after Numbering, so
                // -1 cannot be confused with a real neighbour.
                right = left = below = above = -1;
                if (wkp.Y != 1)
                    above = _st[wkp.Y - 2, wkp.X];
                if (wkp.Y != MAX_Y * 2 - 1)
                    below = _st[wkp.Y + 2, wkp.X];
                if (wkp.X != 1)
                    left = _st[wkp.Y, wkp.X - 2];
                if (wkp.X != MAX_X * 2 - 1)
                    right = _st[wkp.Y, wkp.X + 2];
                List<System.Drawing.Point> doors = new List<System.Drawing.Point>();
                if (above != -1 && cell/MAX_SZ != above/MAX_SZ)
                    doors.Add(new System.Drawing.Point(wkp.X,wkp.Y - 1));
                if (below != -1 && cell/MAX_SZ != below / MAX_SZ) doors.Add(new System.Drawing.Point(wkp.X,wkp.Y + 1));
                if (left != -1 && cell/MAX_SZ != left / MAX_SZ) doors.Add(new System.Drawing.Point(wkp.X - 1,wkp.Y));
                if (right != -1 && cell/MAX_SZ != right / MAX_SZ) doors.Add(new System.Drawing.Point(wkp.X + 1,wkp.Y));
                if (doors.Count != 0) {
                    int pick = mt.myNext() % doors.Count;
                    _st[doors[pick].Y, doors[pick].X] = 2;
                }
            }
            MakeGroupInfo();
        }

        /// <summary>
        /// Adds floor _f's groups to ginf from a floor numbered by Numbering. start and end move
        /// only on a strictly lower or higher value, so ties keep the first cell in row-major
        /// order. Cells holding -1 are skipped.
        /// </summary>
        public void MakeGroupInfoSub(int[,] stg, int _f)
        {
            int x, y;
            for (y = 1; y < MAX_Y * 2 + 1; y += 2)
            {
                for (x = 1; x < MAX_X * 2 + 1; x += 2)
                {
                    if (-1 != stg[y, x])
                    {
                        int gr = stg[y, x] / MAX_SZ;
                        int vl = stg[y, x] % MAX_SZ;
                        GRPInfo item;
                        if (ginf.ContainsKey(new Tuple<int, int>(_f,gr)))
                        {
                            item = ginf[new Tuple<int, int>(_f, gr)];
                            item.cnt++;
                            if (item.start_val > vl)
                            {
                                item.start = new System.Drawing.Point(x, y);
                                item.start_val = vl;
                            }
                            if (item.end_val < vl)
                            {
                                item.end = new System.Drawing.Point(x, y);
                                item.end_val = vl;
                            }
                            ginf[new Tuple<int, int>(_f,gr)] = item;
                        }
                        else
                        {
                            item = new GRPInfo();
                            item.floor = _f;
                            item.cnt = 1;
                            item.start = new System.Drawing.Point(x, y);
                            item.end = new System.Drawing.Point(x, y);
                            item.start_val = vl;
                            item.end_val = vl;
                            ginf.Add(new Tuple<int, int>(_f, gr), item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a MAXX x MAXY grid along its two diagonals. Bit 1 is set when x &gt;= y and bit 0
        /// when x &gt;= MAXY - y - 1, giving 0 for the left wedge, 1 bottom, 2 top and 3 right.
        /// Main-diagonal cells with x &lt; MAXX/2 lose bit 1, anti-diagonal cells with y &lt;
        /// MAXY/2 lose bit 0, and the centre gets 0. In 5x5, the corners (0,0), (4,0), (4,4) and
        /// (0,4) get 0, 2, 3 and 1.
        /// </summary>
        public int zoneL(int MAXX, int MAXY, int _x, int _y)   //左回りの座標Index
        {
            int r = 0;

            if (_x >= _y)
            {
                r += 2;
                if ((_x < MAXX / 2) && (_x == _y))
                    r -= 2;
            }

            if (_x >= MAXY - _y - 1)
            {
                r += 1;
                if ((_y < MAXY / 2) && (_x == MAXY - _y - 1))
                    r -= 1;
            }

            if ((_y == MAXY / 2) && (_x == MAXX / 2))
                r = 0;

            return r;
        }

        /// <summary>
        /// Same split with the diagonal ties on the other halves: main-diagonal cells with x &gt;
        /// MAXX/2 lose bit 1 and anti-diagonal cells with y &gt; MAXY/2 lose bit 0. In 5x5, the
        /// corners (0,0), (4,0), (4,4) and (0,4) get 2, 3, 1 and 0.
        /// </summary>
        public int zoneR(int MAXX, int MAXY, int _x, int _y)    //右回りの座標Index
        {
            int r = 0;

            if (_x >= _y)
            {
                r += 2;
                if ((_x > MAXX / 2) && (_x == _y))
                    r -= 2;
            }

            if (_x >= MAXY - _y - 1)
            {
                r++;
                if ((_y > MAXY / 2) && (_x == MAXY - _y - 1))
                    r--;
            }

            if ((_y == MAXY / 2) && (_x == MAXX / 2))
                r = 0;

            return r;
        }

        /// <summary>
        /// Advances every chain by one step. Each cell whose value%100 equals _nn writes value+1
        /// into its next cell, turning counter-clockwise as drawn with y downward: down in the left
        /// wedge, right along the bottom, up on the right, left along the top. If that cell is
        /// taken, the fallback side is written without checking. Values are chain*100 + step, so
        /// one call serves all chains at the same step.
        /// </summary>
        public void roteto_L(int[,] _rooms,int _nn)
        {
            int MAXX = _rooms.GetLength(1);
            int MAXY = _rooms.GetLength(0);

            for (int y = 0; y < MAXY; y++)
            {
                for (int x = 0; x < MAXX; x++)
                {
                    if (_rooms[y,x] % 100 == _nn)
                    {
                        int n = _rooms[y, x];
                        switch (zoneL(MAXX, MAXY, x, y))
                        {
                            case 3: // UpRight
                                if (_rooms[y - 1, x] == 0) _rooms[y - 1, x] = n + 1;
                                else _rooms[y, x - 1] = n + 1;
                                break;
                            case 2: // Left
                                if (_rooms[y, x - 1] == 0) _rooms[y, x - 1] = n + 1;
                                else _rooms[y + 1, x] = n + 1;
                                break;
                            case 1: //DownRight
                                if (_rooms[y, x + 1] == 0) _rooms[y, x + 1] = n + 1;
                                else _rooms[y - 1, x] = n + 1;
                                break;
                            case 0: // Up
                                if (_rooms[y + 1, x] == 0) _rooms[y + 1, x] = n + 1;
                                else _rooms[y, x + 1] = n + 1;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clockwise counterpart of roteto_L: up in the left wedge, left along the bottom, right
        /// along the top, down on the right. Each case falls back to the next side, which is
        /// written without checking.
        /// </summary>
        public void roteto_R(int[,] _rooms, int _nn)
        {
            int MAXX = _rooms.GetLength(1);
            int MAXY = _rooms.GetLength(0);
            for (int y = 0; y < MAXY; y++)
            {
                for (int x = 0; x < MAXX; x++)
                {
                    if (_rooms[y, x] % 100 == _nn)
                    {
                        int n = _rooms[y, x];
                        switch (zoneR(MAXX, MAXY, x, y))
                        {
                            case 0: // RightUp
                                if (_rooms[y - 1, x] == 0) _rooms[y - 1, x] = n + 1;
                                else _rooms[y, x + 1] = n + 1;
                                break;
                            case 1: // Left
                                if (_rooms[y, x - 1] == 0) _rooms[y, x - 1] = n + 1;
                                else _rooms[y - 1, x] = n + 1;
                                break;
                            case 2: //DownLeft
                                if (_rooms[y, x + 1] == 0) _rooms[y, x + 1] = n + 1;
                                else _rooms[y + 1, x] = n + 1;
                                break;
                            case 3: // Up
                                if (_rooms[y + 1, x] == 0) _rooms[y + 1, x] = n + 1;
                                else _rooms[y, x - 1] = n + 1;
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when _a and _b differ by more than sa, used as the wall test. With sa 1, Uzumaki
        /// keeps consecutive chain steps open. With sa 0, Ring and Shikitsume wall any change. With
        /// the default 5, makeRooms leaves values up to 5 apart, such as 13 and 12, unseparated.
        /// </summary>
        public bool Judge(int _a,int _b,int sa = 5)
        {
            _a = Math.Abs(_a - _b);
            if (_a > sa) return true;
            return false;
        }
        /// <summary>
        /// Replaces a rectangle of cells with spiral corridors. The cells are opened first, then
        /// chains seeded by _md grow one step per round until the rectangle is full or MAX_SZ
        /// rounds pass. Walls go where neighbouring step values differ by more than 1 and along the
        /// rectangle border. The method returns without change if the rectangle reaches past the
        /// grid.
        /// </summary>
        public void Uzumaki(int[,] _mz,int _md, System.Drawing.Rectangle _rct, int anomaly)
        {
            if (_rct.Top + _rct.Height > MAX_Y) return;
            if (_rct.Left + _rct.Width > MAX_X) return;

            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_mz[0,0] + anomaly);
            int xx, x, y, yy;
            for (y = 0; y < _rct.Height; y++)
            {
                for (xx = 0; xx < _rct.Width; xx++)
                {
                    // With anomaly 0 every cell is reset. Otherwise a draw whose low 4 bits are
                    // all zero leaves that cell's edges as they were. -1 marks a reset cell;
                    // Numbering later overwrites all cells.
                    if (anomaly == 0 || (mt.myNext() & ((1 << 4)-1)) != 0)
                    {
                        x = (xx + _rct.Left) * 2 + 1;
                        yy = (y + _rct.Top) * 2 + 1;
                        _mz[yy, x] = -1;
                        _mz[yy - 1, x] = 0;
                        _mz[yy + 1, x] = 0;
                        _mz[yy, x - 1] = 0;
                        _mz[yy, x + 1] = 0;
                    }
                }
            }

            int[,] work_rooms = new int[_rct.Height,_rct.Width];
            int i,j;
            // _md picks the chain seeds, written as chain*100 + 1: 0 puts one in all four corners,
            // 1 in three, and 2 in top-left and bottom-right. 3 and 7 seed top-left only, and 4, 5
            // and 6 seed top-right, bottom-left and bottom-right. Any other value places 3 to 5
            // seeds at random cells, which may coincide.
            switch(_md)
            {
                case 0:
                    work_rooms[0, _rct.Width - 1] = 201;
                    work_rooms[_rct.Height - 1, 0] = 301;
                    work_rooms[_rct.Height - 1, _rct.Width - 1] = 401;
                    work_rooms[0, 0] = 101;
                    break;
                case 1:
                    work_rooms[_rct.Height - 1, 0] = 301;
                    work_rooms[_rct.Height - 1, _rct.Width - 1] = 401;
                    work_rooms[0, 0] = 101;
                    break;
                case 2:
                    work_rooms[_rct.Height - 1, _rct.Width - 1] = 401;
                    work_rooms[0, 0] = 101;
                    break;
                case 3:
                    work_rooms[0, 0] = 101;
                    break;
                case 4:
                    work_rooms[0, _rct.Width - 1] = 201;
                    break;
                case 5:
                    work_rooms[_rct.Height - 1, 0] = 301;
                    break;
                case 6:
                    work_rooms[_rct.Height - 1, _rct.Width - 1] = 401;
                    break;
                case 7:
                    work_rooms[0, 0] = 101;
                    break;
                default:
                    i = 3 + mt.myNext() % 3;
                    while (i != 0)
                    {
                        i--;
                        work_rooms[mt.myNext() % _rct.Height, mt.myNext() % _rct.Width] = i * 100 + 1;
                    }
                    break;
            }
            // j is the step being grown. A chain stops after step 99, because its next value has
            // value%100 == 0 and no later j matches it.
            j = 1;
            i = MAX_SZ;
            bool turnLeft;
            // One random bit sets the turning direction for all chains.
            turnLeft = (mt.myNext() & 1) == 1;
            while (i != 0)
            {
                i--;
                if (turnLeft)
                    roteto_L(work_rooms, j);
                else
                    roteto_R(work_rooms, j);
                j++;
                int empty = 0;
                for (y = 0; y < _rct.Height; y++)
                {
                    for (xx = 0; xx < _rct.Width; xx++)
                    {
                        if (work_rooms[y,xx] == 0) empty++;
                    }
                }
                // Cells no chain reaches stay 0, in which case the loop runs all MAX_SZ rounds.
                if (empty == 0) break;
            }
            // kabe
            for (y = 0; y < _rct.Height; y++)
            {
                for (xx = 0; xx < _rct.Width; xx++)
                {
                    x = (xx + _rct.Left) * 2 + 1;
                    yy = (y + _rct.Top) * 2 + 1;
                    // Edges on the rectangle border are always walled. Inside, Judge with 1 leaves
                    // the edge between consecutive steps of one chain with the value set by the
                    // reset loop, so each chain becomes a corridor.
                    if (y == 0 || Judge(work_rooms[y - 1, xx],work_rooms[y,xx],1)) _mz[yy - 1, x] = 1;
                    if (y == _rct.Height - 1 || Judge(work_rooms[y + 1, xx], work_rooms[y, xx], 1)) _mz[yy + 1, x] = 1;
                    if (xx == 0 || Judge(work_rooms[y, xx-1],work_rooms[y,xx],1)) _mz[yy, x - 1] = 1;
                    if (xx == _rct.Width - 1 || Judge(work_rooms[y, xx + 1], work_rooms[y, xx], 1)) _mz[yy, x + 1] = 1;
                }
            }
            return;
        }
    
        /// <summary>
        /// Walls in roo random cells on all four sides. make1st later gives every fully walled cell
        /// one random door, so these become one-cell rooms. A cell may be drawn twice, and any
        /// border edge it touches is walled as well.
        /// </summary>
        public void RandomOneRoom(int[,] st,int roo)
        {
            int x, y, i;
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(st[0, 0]);
            for (i = 0; i < roo; i++)
            {
                x = mt.myNext() % MAX_X;
                y = mt.myNext() % MAX_Y;
                st[y * 2 + 1 + 1, x * 2 + 1] = 1;
                st[y * 2 + 1 - 1, x * 2 + 1] = 1;
                st[y * 2 + 1, x * 2 + 1 + 1] = 1;
                st[y * 2 + 1, x * 2 + 1 - 1] = 1;
            }
            return;
        }
        /// <summary>
        /// Copies the edges of rectangle rc and repeats them over the whole grid: cell (yy, xx)
        /// takes the edges of rc cell (yy % height, xx % width). A shared edge is written from both
        /// of its cells, and the later write in row-major order wins. Border edges are overwritten
        /// too; make1st walls them again afterwards. Returns without change if rc reaches past the
        /// grid.
        /// </summary>
        public void Tile(int[,] st,System.Drawing.Rectangle rc)
        {
            if (rc.Top + rc.Height > MAX_Y) return;
            if (rc.Left + rc.Width > MAX_X) return;
            int[,] cpyst = new int[rc.Height * 2 + 1, rc.Width * 2 + 1];
            int y, x;
            for (y = 0; y < rc.Height; y++)
            {
                for (x = 0; x < rc.Width; x++)
                {
                    cpyst[y * 2 + 1, x * 2 + 1 + 1] = st[(y + rc.Top) * 2 + 1, (x + rc.Left) * 2 + 1 + 1];
                    cpyst[y * 2 + 1, x * 2 + 1 - 1] = st[(y + rc.Top) * 2 + 1, (x + rc.Left) * 2 + 1 - 1];
                    cpyst[y * 2 + 1 + 1, x * 2 + 1] = st[(y + rc.Top) * 2 + 1 + 1, (x + rc.Left) * 2 + 1];
                    cpyst[y * 2 + 1 - 1, x * 2 + 1] = st[(y + rc.Top) * 2 + 1 - 1, (x + rc.Left) * 2 + 1];
                }
            }
            int yy, xx;
            // For a 41x41 array both are 20.
            int rows = st.GetLength(0)/2, cols = st.GetLength(1)/2;
            for (yy = 0; yy < rows; yy++)
            {
                for (xx = 0; xx < cols; xx++)
                {
                    st[yy * 2 + 1, xx * 2 + 1 + 1] = cpyst[(yy % rc.Height) * 2 + 1 , (xx % rc.Width) * 2 + 1 + 1];
                    st[yy * 2 + 1, xx * 2 + 1 - 1] = cpyst[(yy % rc.Height) * 2 + 1 , (xx % rc.Width) * 2 + 1 - 1];
                    st[yy * 2 + 1 + 1, xx * 2 + 1] = cpyst[(yy % rc.Height) * 2 + 1 + 1, (xx % rc.Width) * 2 + 1];
                    st[yy * 2 + 1 - 1, xx * 2 + 1] = cpyst[(yy % rc.Height) * 2 + 1 - 1, (xx % rc.Width) * 2 + 1];
                }
            }
        }
        /// <summary>
        /// Fills rectangle rc with concentric square rings. work numbers the border cells 1 and
        /// each layer inward one higher. Edges between layers and on rc's border become walls, and
        /// edges within a layer are opened. With a 3x3 rc this gives an 8-cell ring around one
        /// fully walled centre cell.
        /// </summary>
        public void Ring(int[,] st,System.Drawing.Rectangle rc)
        {
            int x, y;
            int[,] work = new int[rc.Height, rc.Width];
            int ring = 0;
            // set1
            for (x = 0; x < rc.Width; x++)
            {
                work[0, x] = ring + 1;
                work[rc.Height - 1, x] = ring + 1;
            }
            for (y = 0; y < rc.Height; y++)
            {
                work[y, 0] = ring + 1;
                work[y, rc.Width - 1] = ring + 1;
            }
            ring++;
            // Adds one layer per pass, spreading only from cells of the current ring number, until
            // no cell is 0.
            while (true)
            {
                int z = 0;
                for (y = 0; y < rc.Height; y++)
                {
                    for (x = 0; x < rc.Width; x++)
                    {
                        if (work[y, x] == 0) z++;
                    }
                }
                if (z == 0) break;

                for (y = 0; y < rc.Height; y++)
                {
                    for (x = 0; x < rc.Width; x++)
                    {
                        if (work[y, x] == ring)
                        {
                            if (y != 0 && work[y - 1, x] == 0) work[y - 1, x] = ring + 1;
                            if (y != rc.Height - 1 && work[y + 1, x] == 0) work[y + 1, x] = ring + 1;
                            if (x != 0 && work[y, x - 1] == 0) work[y, x - 1] = ring + 1;
                            if (x != rc.Width - 1 && work[y, x + 1] == 0) work[y, x + 1] = ring + 1;
                        }
                    }
                }
                ring++;
            }
            for (y = 0; y < rc.Height; y++)
            {
                for (x = 0; x < rc.Width; x++)
                {
                    int gx = (x + rc.Left) * 2 + 1;
                    int gy = (y + rc.Top) * 2 + 1;
                    if (y == 0 || Judge(work[y - 1, x], work[y, x], 0) ) st[gy - 1, gx] = 1;
                    else st[gy - 1, gx] = 0;
                    if (y == rc.Height - 1 || Judge(work[y + 1, x], work[y, x], 0)) st[gy + 1, gx] = 1;
                    else st[gy + 1, gx] = 0;
                    if (x == 0 || Judge(work[y, x-1], work[y, x], 0)) st[gy, gx - 1] = 1;
                    else st[gy, gx - 1] = 0;
                    if (x == rc.Width - 1 || Judge(work[y, x + 1], work[y, x], 0)) st[gy, gx + 1] = 1;
                    else st[gy, gx + 1] = 0;
                }
            }
            return;
        }
        /// <summary>
        /// Clears rectangle rc, walls its border, and carves up to three rooms of 3x2 or 2x3 cells.
        /// Each room has a one-cell corridor running straight to rc's top or left border. The
        /// border is opened where a corridor meets it, and a door joins corridor and room. rc must
        /// be at least 4 cells wide and high, or the modulo draws divide by zero or less.
        /// </summary>
        public void makeRooms(int[,] st,System.Drawing.Rectangle rc)
        {
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(st[0,0]);
            int[,] rooms = new int[rc.Height,rc.Width];
            int y, i, x, x0, y0, right, down;
            int rest, xx_, yy_, room;
            for (y = 0; y < rc.Height; y++)
            {
                for (x = 0; x < rc.Width; x++)
                {
                    xx_ = (x + rc.Left) * 2 + 1;
                    yy_ = (y + rc.Top) * 2 + 1;
                    st[yy_ + 1, xx_] = 0;
                    st[yy_ - 1, xx_] = 0;
                    st[yy_, xx_ + 1] = 0;
                    st[yy_, xx_ - 1] = 0;
                }
            }
            for (x = 0; x < rc.Width; x++)
            {
                xx_ = (rc.Left + x) * 2 + 1;
                yy_ = (rc.Top) * 2 + 1;
                st[yy_ - 1, xx_] = 1;
                yy_ = (rc.Top+(rc.Height-1)) * 2 + 1;
                st[yy_ + 1, xx_] = 1;
            }
            for (y = 0; y < rc.Height; y++)
            {
                xx_ = (rc.Left) * 2 + 1;
                yy_ = (rc.Top+y) * 2 + 1;
                st[yy_, xx_ - 1] = 1;
                xx_ = (rc.Left + (rc.Width - 1)) * 2 + 1;
                st[yy_, xx_ + 1] = 1;
            }

            List<System.Drawing.Point> doors = new List<System.Drawing.Point>();
            
            rest = 3;   // 微小部屋の数を3のまま固定

            int cnt = 0;
            while (true)
            {
                // cnt only counts rejected tries, so after 10 of them the loop stops even if fewer
                // than 3 rooms were placed.
                if (cnt >= 10) break;
                x0 = mt.myNext() % (rc.Width - 3);
                y0 = mt.myNext() % (rc.Height - 3);
                // When x0 > y0 the room is 3 wide and 2 high, and its corridor runs up from column
                // x0+1. Otherwise it is 2 wide and 3 high, and the corridor runs left along row
                // y0+1.
                if (x0 > y0)
                {
                    right = 3;
                    down = 2;
                }
                else
                {
                    right = 2;
                    down = 3;
                }
                bool hit2;
                hit2 = false;
                for (y = 0; y < down; y++)
                {
                    for (x = 0; x < right; x++)
                    {
                        // A try is rejected when the room overlaps a placed room or corridor, or
                        // when its corridor path would cross one.
                        if (rooms[y0 + y, x0 + x] != 0)
                        {
                            hit2 = true;
                            cnt += 1;
                            goto EXITFOR;
                        }
                    }
                }
                EXITFOR:
                if (!hit2)
                {
                    hit2 = false;
                    if (x0 > y0)
                    {
                        for (i = y0 - 1; i != -1; i--)
                        {
                            if (rooms[i, x0 + 1] != 0)
                            {
                                hit2 = true;
                                cnt += 1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (i = x0 - 1; i != -1; i--)
                        {
                            if (rooms[y0 + 1, i] != 0)
                            {
                                hit2 = true;
                                cnt += 1;
                                break;
                            }
                        }
                    }
                    if (!hit2)
                    {
                        for (y = 0; y < down; y++)
                        {
                            for (x = 0; x < right; x++)
                            {
                                // Room cells get 10 + rest and corridor cells 90 + rest. Rooms and
                                // corridors differ by 80 and empty cells by at least 11, so they
                                // are walled apart. Values of the same kind from different
                                // placements differ by at most 2 and are not.
                                rooms[y0 + y, x0 + x] = 10 + rest;
                            }
                        }
                        if (x0 > y0)
                        {
                            for (i = y0 - 1; i != -1; i--)
                            {
                                rooms[i, x0 + 1] = 90 + rest;
                            }
                        }
                        else
                        {
                            for (i = x0 - 1; i != -1; i--)
                            {
                                rooms[y0 + 1, i] = 90 + rest;
                            }
                        }
                        // The wall pass is redone over the whole rectangle after each placement.
                        // It only ever sets walls and skips rc's border edges, so the border
                        // openings below survive.
                        for (y = 0; y < rc.Height; y++)
                        {
                            for (x = 0; x < rc.Width; x++)
                            {
                                xx_ = (x + rc.Left) * 2 + 1;
                                yy_ = (y + rc.Top) * 2 + 1;
                                room = rooms[y, x];
                                if (y != 0 && Judge(room, rooms[y - 1, x])) st[yy_ - 1, xx_] = 1;
                                if (y != rc.Height - 1 && Judge(room, rooms[y + 1, x])) st[yy_ + 1, xx_] = 1;
                                if (x != 0 && Judge(room, rooms[y, x - 1])) st[yy_, xx_ - 1] = 1;
                                if (x != rc.Width - 1 && Judge(room, rooms[y, x+1])) st[yy_, xx_ + 1] = 1;
                            }
                        }
                        // Opens rc's border where the corridor leaves and records the door between
                        // corridor and room. When y0 (or x0) is 0 there is no corridor, and both
                        // refer to the room's own border edge.
                        if (x0 > y0)
                        {
                            xx_ = (x0 + rc.Left + 1) * 2 + 1;
                            yy_ = (rc.Top) * 2 + 1;
                            st[yy_ - 1, xx_] = 0;
                            yy_ = (y0 + rc.Top) * 2 + 1;
                            doors.Add(new System.Drawing.Point(xx_, yy_ - 1));
                        }
                        else
                        {
                            xx_ = (rc.Left) * 2 + 1;
                            yy_ = (y0 + rc.Top+1) * 2 + 1;
                            st[yy_, xx_ - 1] = 0;
                            xx_ = (x0 + rc.Left) * 2 + 1;
                            doors.Add(new System.Drawing.Point(xx_ - 1, yy_));
                        }
                        if (--rest == 0) break;
                    }
                }
            }
            // Doors are written only after all placements, because each wall pass would turn an
            // earlier door between room and corridor back into a wall.
            foreach (var door in doors)
            {
                st[door.Y, door.X] = 2;
            }
        }

        /// <summary>
        /// Carves a maze into rectangle rc by growing walls. In mazeto, even/even entries are wall
        /// posts and the entries between them are segments. Starting from the posts on rc's border,
        /// each round collects every segment from a set post to an unset one, then sets a random
        /// one along with its far post. Since each segment ends at a new post, inner walls never
        /// close a loop, so every cell of rc stays reachable. Returns without change if rc reaches
        /// past the grid.
        /// </summary>
        public void makeMaze(int[,] st, System.Drawing.Rectangle rc)
        {
            if (rc.Top + rc.Height > MAX_Y) return;
            if (rc.Left + rc.Width > MAX_X) return;
            int x, y;
            int[,] mazeto = new int[rc.Height * 2 + 2, rc.Width * 2 + 2];
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(st[0,0]);
            for (x = 0; x < rc.Width; x++)
            {
                mazeto[0, x * 2] = 1;
                mazeto[rc.Height * 2, x * 2] = 1;
            }
            for (y = 0; y < rc.Height; y++)
            {
                mazeto[y * 2, 0] = 1;
                mazeto[y * 2, rc.Width * 2] = 1;
            }
            while (true)
            {
                var cands = new List< Tuple<int,int,int,int> >();

                for (y = 0; y < rc.Height+1; y++)
                {
                    for (x = 0; x < rc.Width+1; x++)
                    {
                        if (mazeto[y * 2, x * 2] == 1)
                        {
                            //  Left
                            if (x != 0)
                            {
                                if (mazeto[y * 2, x * 2 - 2] == 0)
                                {
                                    cands.Add(new Tuple<int, int, int, int>(x * 2 - 1, y * 2, x * 2 - 2, y * 2));
                                }
                            }
                            if (x != rc.Width)
                            {
                                if (mazeto[y * 2, x * 2 + 2] == 0)
                                {
                                    cands.Add(new Tuple<int, int, int, int>(x * 2 + 1 , y * 2, x * 2 + 2, y * 2));
                                }
                            }
                            if (y != 0)
                            {
                                if (mazeto[y * 2 - 2, x * 2] == 0)
                                {
                                    cands.Add(new Tuple<int, int, int, int>(x * 2, y * 2 - 1, x * 2, y * 2 - 2));
                                }
                            }
                            if (y != rc.Height)
                            {
                                if (mazeto[y * 2 + 2, x * 2] == 0)
                                {
                                    cands.Add(new Tuple<int, int, int, int>(x * 2 , y * 2 + 1, x * 2, y * 2 + 2));
                                }
                            }
                        }
                    }
                }
                // Ends once every post is set.
                if (cands.Count == 0) break;
                int z = mt.myNext() % cands.Count;
                mazeto[cands[z].Item2, cands[z].Item1] = 1;
                mazeto[cands[z].Item4, cands[z].Item3] = 1;
            }
            // Border segments are set here because growth never runs between two posts that were
            // already set.
            for (x = 0; x < rc.Width; x++)
            {
                mazeto[0, x * 2 + 1] = 1;
                mazeto[(rc.Height - 1) * 2 + 1 + 1, x * 2 + 1] = 1;
            }
            for (y = 0; y < rc.Height; y++)
            {
                mazeto[y * 2 + 1, 0] = 1;
                mazeto[y * 2 + 1, (rc.Width - 1) * 2 + 1 + 1] = 1;
            }
            for (y = 0; y < rc.Height; y++)
            {
                for (x = 0; x < rc.Width; x++)
                {
                    // Cell (y, x) of rc sits at mazeto[2y+1, 2x+1], so its four edges copy across
                    // with rc's offset added.
                    st[(rc.Top + y) * 2 + 1, (rc.Left + x) * 2 + 1 + 1] = mazeto[y * 2 + 1, x * 2 + 1 + 1];
                    st[(rc.Top + y) * 2 + 1, (rc.Left + x) * 2 + 1 - 1] = mazeto[y * 2 + 1, x * 2 + 1 - 1];
                    st[(rc.Top + y) * 2 + 1 + 1, (rc.Left + x) * 2 + 1] = mazeto[y * 2 + 1 + 1, x * 2 + 1];
                    st[(rc.Top + y) * 2 + 1 - 1, (rc.Left + x) * 2 + 1] = mazeto[y * 2 + 1 - 1, x * 2 + 1];
                }
            }
            return;
        }
        /// <summary>
        /// Tiles the grid with 2x2 blocks numbered 1 to 100. For each block a random bit decides
        /// whether one random cell of it gets block + 50 and becomes a separate piece. Every edge
        /// between cells of different values becomes a wall or a door by a random bit, and edges
        /// inside a block keep their value. Needs MAX_X and MAX_Y to be even.
        /// </summary>
        public void Shikitsume(int[,] st)
        {
            int x, y, xx, yy;
            int[,] blocks = new int[MAX_Y, MAX_X];
            int block = 0;
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(st[0,0]);
            for (y = 0; y < MAX_Y; y+=2)
            {
                for (x = 0; x < MAX_X; x+=2)
                {
                    block++;
                    blocks[y    , x    ] = block;
                    blocks[y    , x + 1] = block;
                    blocks[y + 1, x    ] = block;
                    blocks[y + 1, x + 1] = block;
                    if ((mt.myNext() & 1) != 1)
                    {
                        xx = mt.myNext() & 1;
                        yy = mt.myNext() & 1;
                        blocks[y + yy, x + xx] = block + 50;
                    }
                }
            }
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    xx = x * 2 + 1;
                    yy = y * 2 + 1;
                    block = blocks[y, x];
                    if (y != 0         && Judge(block,blocks[y - 1, x ],0)) st[yy - 1, xx    ] = (mt.myNext() & 1) == 1 ? 1 : 2;    // 上
                    if (y != MAX_Y - 1 && Judge(block,blocks[y + 1, x ],0)) st[yy + 1, xx    ] = (mt.myNext() & 1) == 1 ? 1 : 2;    // 下
                    if (x != 0         && Judge(block,blocks[y    , x - 1],0)) st[yy    , xx - 1] = (mt.myNext() & 1) == 1 ? 1 : 2;    // 左
                    if (x != MAX_X - 1 && Judge(block,blocks[y    , x + 1],0)) st[yy    , xx + 1] = (mt.myNext() & 1) == 1 ? 1 : 2;    // 右
                }
            }
            return;
        }
        /// <summary>
        /// Clears the cells, then, unless mode is 99, floods them into groups. Each group starts at
        /// the first 0 cell in row-major order with grpCount*MAX_SZ + 1 and spreads in waves one
        /// higher each. Mode 0 crosses only open edges, so doors split groups; other modes cross
        /// everything but walls. Mode 2 then refloods each group from a cell with its highest
        /// value, so the seed sits at a far end.
        /// </summary>
        public void Numbering(int[,] stg,int mode)
        {
            int x;
            int y,zu,no,grpCount = 0;
            bool sw;
            List<int> lastVals = new List<int>();
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    stg[y * 2 + 1, x * 2 + 1] = 0;
                }
            }
            if (mode == 99) return;

            while (true)
            {
                sw = true;
                // Example: the third group (grpCount 2) is seeded with 801, its neighbours get
                // 802, and theirs get 803.
                no = grpCount * MAX_SZ + 1;
                for (y = 0; y < MAX_Y; y++)
                {
                    for (x = 0; x < MAX_X; x++)
                    {
                        if (stg[y * 2 + 1, x * 2 + 1] == 0)
                        {
                            stg[y * 2 + 1, x * 2 + 1] = no;
                            sw = false;
                            goto EXITFOR;
                        }
                    }
                }
                EXITFOR:
                if (sw) break;
                // Each pass scans the grid for cells equal to no and gives reachable 0 cells no +
                // 1, so one pass advances one wave. When a pass reaches nothing, no is the group's
                // highest value.
                while (true)
                {
                    zu = 0;
                    for (y = 0; y < MAX_Y; y++)
                    {
                        for (x = 0; x < MAX_X; x++)
                        {
                            if (stg[y * 2 + 1, x * 2 + 1] == no)
                            {
                                // Mode 0 needs the edge to be 0, so both doors and walls stop the
                                // flood.
                                if (mode == 0)
                                {
                                    if (y != 0 && stg[(y - 1) * 2 + 1, x * 2 + 1] == 0 && stg[y * 2 + 1 - 1, x * 2 + 1] == 0) { stg[(y - 1) * 2 + 1, x * 2 + 1] = no + 1; zu++;}
                                    if (y != MAX_Y-1 && stg[(y + 1) * 2 + 1, x * 2 + 1] == 0 && stg[y * 2 + 1 + 1, x * 2 + 1] == 0) { stg[(y + 1) * 2 + 1, x * 2 + 1] = no + 1; zu++; }
                                    if (x != 0 && stg[y * 2 + 1, (x - 1) * 2 + 1] == 0 && stg[y * 2 + 1, x * 2 + 1 - 1] == 0) { stg[y * 2 + 1, (x - 1) * 2 + 1] = no + 1; zu++; }
                                    if (x != MAX_X-1 && stg[y * 2 + 1, (x + 1) * 2 + 1] == 0 && stg[y * 2 + 1, x * 2 + 1 + 1] == 0) { stg[y * 2 + 1, (x + 1) * 2 + 1] = no + 1; zu++; }
                                }
                                else
                                {
                                    // Any other mode is stopped only by a wall (1).
                                    if (y != 0 && stg[(y - 1) * 2 + 1, x * 2 + 1] == 0 && stg[y * 2 + 1 - 1, x * 2 + 1] != 1) { stg[(y - 1) * 2 + 1, x * 2 + 1] = no + 1; zu++; }
                                    if (y != MAX_Y-1 && stg[(y + 1) * 2 + 1, x * 2 + 1] == 0 && stg[y * 2 + 1 + 1, x * 2 + 1] != 1) { stg[(y + 1) * 2 + 1, x * 2 + 1] = no + 1; zu++; }
                                    if (x != 0 && stg[y * 2 + 1, (x - 1) * 2 + 1] == 0 && stg[y * 2 + 1, x * 2 + 1 - 1] != 1) { stg[y * 2 + 1, (x - 1) * 2 + 1] = no + 1; zu++; }
                                    if (x != MAX_X-1 && stg[y * 2 + 1, (x + 1) * 2 + 1] == 0 && stg[y * 2 + 1, x * 2 + 1 + 1] != 1) { stg[y * 2 + 1, (x + 1) * 2 + 1] = no + 1; zu++; }
                                }
                            }
                        }
                    }
                    if (zu == 0) break;
                    no++;
                }
                lastVals.Add(no);
                grpCount++;
            }
            if (mode != 2) return;
            List<System.Drawing.Point> groups = new List<System.Drawing.Point>();
            // For each group, the first cell in row-major order holding its last value becomes the
            // new seed.
            foreach (var last in lastVals)
            {
                for (y = 0; y < MAX_Y; y++)
                {
                    for (x = 0; x < MAX_X; x++)
                    {
                        if (stg[y * 2 + 1, x * 2 + 1] == last)
                        {
                            groups.Add(new System.Drawing.Point(x, y));
                            goto NEXTGROUP;
                        }
                    }
                }
                NEXTGROUP:
                { ;}
            }
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    stg[y * 2 + 1, x * 2 + 1] = 0;
                }
            }
            // Groups are flooded again in their original order with the same rule, so group ids
            // stay the same and only the wave numbers change.
            grpCount = 0;
            foreach (var q in groups)
            {
                stg[q.Y * 2 + 1, q.X * 2 + 1] = no = grpCount * MAX_SZ + 1;
                while (true)
                {
                    zu = 0;
                    for (y = 0; y < MAX_Y; y++)
                    {
                        for (x = 0; x < MAX_X; x++)
                        {
                            if (stg[y * 2 + 1, x * 2 + 1] == no)
                            {
                                if (y != 0 && stg[(y - 1) * 2 + 1, x * 2 + 1] == 0 && stg[y * 2 + 1 - 1, x * 2 + 1] != 1) { stg[(y - 1) * 2 + 1, x * 2 + 1] = no + 1; zu++; }
                                if (y != MAX_Y-1 && stg[(y + 1) * 2 + 1, x * 2 + 1] == 0 && stg[y * 2 + 1 + 1, x * 2 + 1] != 1) { stg[(y + 1) * 2 + 1, x * 2 + 1] = no + 1; zu++; }
                                if (x != 0 && stg[y * 2 + 1, (x - 1) * 2 + 1] == 0 && stg[y * 2 + 1, x * 2 + 1 - 1] != 1) { stg[y * 2 + 1, (x - 1) * 2 + 1] = no + 1; zu++; }
                                if (x != MAX_X-1 && stg[y * 2 + 1, (x + 1) * 2 + 1] == 0 && stg[y * 2 + 1, x * 2 + 1 + 1] != 1) { stg[y * 2 + 1, (x + 1) * 2 + 1] = no + 1; zu++; }
                            }
                        }
                    }
                    if (zu == 0) break;
                    no++;
                }
                grpCount++;
            }
        }
        
        /// <summary>
        /// Picks the cell for a level. The low 4 bits choose one of 16 blocks of 5x5 cells through
        /// bx and by, whose entries are 0..3. The remaining bits walk the 25 cells of that block, x
        /// first. Example: level 17 has idx 1 and ofs 1, so x = bx[1]*5 + 1 and y = by[1]*5 + 0.
        /// Levels 16 apart share a block, and results lie in 0..19.
        /// </summary>
        public System.Drawing.Point BossPoint(int _lv)
        {
            int[] bx = { 0, 3, 1, 3, 1, 2, 0, 2, 1, 3, 2, 1, 0, 3, 0, 2 };
            int[] by = { 0, 2, 3, 3, 0, 2, 1, 0, 2, 1, 3, 1, 3, 0, 2, 1 };
            int x, y;
            int idx = _lv & 15;
            int ofs = _lv >> 4;
            x = bx[idx] * 5 + ofs % 5;
            y = by[idx] * 5 + (ofs / 5) % 5;
            x %= MAX_X;
            y %= MAX_Y;
            return new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// Walls in cell bp and builds a straight three-cell corridor leading away from it. bp gets
        /// a door toward a random allowed direction, and each corridor cell gets walls on its two
        /// sides and a door ahead, so four doors follow in a row. A direction is allowed only if at
        /// least 4 cells lie beyond bp that way. On a 20-cell grid each axis always allows one
        /// direction, so dirs is never empty.
        /// </summary>
        public void MakeGateKeeper(int[,] _st, System.Drawing.Point bp)
        {
            List<int> dirs = new List<int>();
            if (bp.Y < MAX_Y - 4) dirs.Add(0);    // 0->下
            if (bp.Y > 4) dirs.Add(1);            // 1->上
            if (bp.X < MAX_X - 4) dirs.Add(2);    // 2->右
            if (bp.X > 4) dirs.Add(3);            // 3->左
            int y = bp.Y * 2 + 1, x = bp.X * 2 + 1;
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_st[0, 0]);
            int dir = dirs[mt.myNext() % dirs.Count()], dx, dy;
            dx = 0; dy = 0;
            switch (dir)
            {
                case 0: dx = 0; dy = 1; break; // 下
                case 1: dx = 0; dy = -1; break; // 上
                case 2: dx = 1; dy = 0; break; // 右
                case 3: dx = -1; dy = 0; break; // 左
            }
            _st[y - 1, x] = 1;
            _st[y + 1, x] = 1;
            _st[y, x + 1] = 1;
            _st[y, x - 1] = 1;
            _st[y + dy, x + dx] = 2;
            y += dy * 2;
            x += dx * 2;
            if (dx == 0)
            {
                _st[y, x + 1] = 1;
                _st[y, x - 1] = 1;
            }
            else
            {
                _st[y + 1, x] = 1;
                _st[y - 1, x] = 1;
            }
            _st[y + dy, x + dx] = 2;
            y += dy * 2;
            x += dx * 2;
            if (dx == 0)
            {
                _st[y, x + 1] = 1;
                _st[y, x - 1] = 1;
            }
            else
            {
                _st[y + 1, x] = 1;
                _st[y - 1, x] = 1;
            }
            _st[y + dy, x + dx] = 2;
            y += dy * 2;
            x += dx * 2;
            if (dx == 0)
            {
                _st[y, x + 1] = 1;
                _st[y, x - 1] = 1;
            }
            else
            {
                _st[y + 1, x] = 1;
                _st[y - 1, x] = 1;
            }
        }
        /// <summary>
        /// Builds one floor for _lv. The steps are a base layout chosen by _lv % 13, extra overlays
        /// on higher levels, and a walled end cell, guarded when _lv % 10 is 5 or 6. Then every
        /// fully walled cell gets a door, the border is walled, and DeleteDoor runs. The steps here
        /// share one generator seeded with _lv, so adding or moving a draw shifts every later
        /// choice.
        /// </summary>
        public int[,] make1st(int _lv)
        {
            int x, y, h, w, px, py;
            int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
            // Stored at a corner post that no cell or edge uses, so the helpers can seed their own
            // generators from st[0,0].
            st[0, 0] = _lv;

            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_lv);
            System.Drawing.Point ep = BossPoint(_lv);

            switch (_lv % 13)
            {
                // A spiral in the square at (3+x, 3+x) with side 4+x, then the square of side 5+x
                // from the same corner is tiled over the grid, and MAX_X+MAX_Y random cells are
                // boxed in. Values 8 and 9 of y send Uzumaki to its random-seed branch.
                case 3:
                    x = mt.myNext() % 3;
                    y = mt.myNext() % 10;
                    Uzumaki(st, y, new System.Drawing.Rectangle(3 + x, 3 + x, 4 + x, 4 + x), 1);
                    Tile(st, new System.Drawing.Rectangle(3 + x, 3 + x, 5 + x, 5 + x));
                    RandomOneRoom(st, MAX_X + MAX_Y);
                    break;
                // With x in 1..4 the grid is first cut into 2x2 blocks, and the maze then fills
                // the centre, leaving those blocks in a margin of x cells. For x = 0 the maze
                // covers the whole grid.
                case 8:
                    x = mt.myNext() % 5;
                    if (x != 0)
                    {
                        Shikitsume(st);
                    }
                    makeMaze(st, new System.Drawing.Rectangle(x, x, MAX_X - x - x, MAX_Y - x - x));
                    if (_lv >= 15) RandomOneRoom(st, MAX_X + MAX_Y);
                    else RandomOneRoom(st, 5 + _lv);
                    break;
                case 10:
                    // mode4 returns a new array that already holds _lv in [0,0].
                    st = mode4(_lv);
                    break;
                default:
                    // mode1 replaces st, then a room cluster of 7..11 by 7..11 cells is carved at
                    // a random spot.
                    st = mode1(_lv);
                    w = 7 + mt.myNext() % 5;
                    h = 7 + mt.myNext() % 5;
                    // w and h are 7..11, so these caps only matter if the grid shrinks. py is taken
                    // modulo MAX_X, which only holds while the grid is square.
                    if (w >= MAX_X) w = MAX_X - 2;
                    if (h >= MAX_Y) h = MAX_Y - 2;
                    if ((h!=0)&&(w!=0))
                    {
                        px = mt.myNext() % ((MAX_X) - w);
                        py = mt.myNext() % ((MAX_X) - h);
                        makeRooms(st, new System.Drawing.Rectangle(px, py, w, h));
                    }
                    if (_lv >= 15) RandomOneRoom(st, MAX_X + MAX_Y);
                    else RandomOneRoom(st, 1 + _lv);
                    break;
            }
            // From level 50 up, each threshold below adds one optional overlay on top of the base
            // layout, decided by a random bit.
            if (_lv >= 50)
            {
                if ((mt.myNext() & 1) == 1)
                {
                    w = 7 + mt.myNext() % 5;
                    if (w >= MAX_X) w = MAX_X - 2;
                    px = mt.myNext() % ((MAX_X) - w);
                    py = mt.myNext() % ((MAX_X) - w);
                    // anomaly 0 resets every cell of the square before the spiral is drawn.
                    Uzumaki(st, mt.myNext()%8, new System.Drawing.Rectangle(px, py, w, w), 0);
                    // Only spirals larger than 10x10 get a maze in their lower-right part. With w
                    // at most 11, that part is just 5 or 6 cells wide.
                    if (w * w > 100)
                    {
                        makeMaze(st, new System.Drawing.Rectangle(px + 5, py + 5, w - 5, w - 5));
                    }
                }
            }
            if (_lv >= 100)
            {
                if ((mt.myNext()&1) == 1)
                {
                    // A small spiral with side 3..5; anomaly 1 keeps the old edges of cells whose
                    // draw has zero low bits.
                    w = 3 + mt.myNext() % 3;
                    px = mt.myNext() % ((MAX_X) - w);
                    py = mt.myNext() % ((MAX_X) - w);
                    Uzumaki(st, mt.myNext() % 8, new System.Drawing.Rectangle(px, py, w, w), 1);
                }
            }
            if (_lv >= 200)
            {
                if ((mt.myNext()&1) == 1)
                {
                    // w is 3 or 5, giving rings around one centre cell.
                    w = 3 + mt.myNext()%2 * 2;
                    px = mt.myNext() % ((MAX_X) - w);
                    py = mt.myNext() % ((MAX_X) - w);
                    Ring(st, new System.Drawing.Rectangle(px, py, w, w));
                }
            }
            if (_lv >= 400)
            {
                if ((mt.myNext()&1) == 1)
                {
                    w =3;
                    px = mt.myNext() % ((MAX_X) - w);
                    py = mt.myNext() % ((MAX_X) - w);
                    Uzumaki(st, mt.myNext() % 8, new System.Drawing.Rectangle(px, py, w, w), 1);
                }
            }
            if (_lv >= 500)
            {
                if ((mt.myNext()&1) == 1)
                {
                    w = 3;
                    px = mt.myNext() % ((MAX_X) - w);
                    py = mt.myNext() % ((MAX_X) - w);
                    Ring(st, new System.Drawing.Rectangle(px, py, w, w));
                }
            }

            // proceed to next floor
            if (_lv % 10 == 5 || _lv % 10 == 6)
            {
                // A 5x5 spiral centred on the end cell is used when it keeps two cells clear of
                // every border; otherwise a gatekeeper corridor is built. _md 3 seeds a single
                // chain at the square's top-left.
                if (ep.X >= 2 && ep.Y >= 2 && ep.X < MAX_X - 2 && ep.Y < MAX_Y - 2)
                {
                    Uzumaki(st, 3, new System.Drawing.Rectangle(ep.X - 2, ep.Y - 2, 5, 5), 0);
                }
                else MakeGateKeeper(st, ep);
            }
            // endpoint
            st[ep.Y * 2 + 1 + 1, ep.X * 2 + 1] = 1;
            st[ep.Y * 2 + 1 - 1, ep.X * 2 + 1] = 1;
            st[ep.Y * 2 + 1    , ep.X * 2 + 1 + 1] = 1;
            st[ep.Y * 2 + 1    , ep.X * 2 + 1 - 1] = 1;
            // Every cell walled on all four sides gets one random door. Edges hold 0, 1 or 2, and
            // only 1 has bit 0 set, so the AND is 1 exactly when all four sides are walls. This
            // includes the end cell just walled in and the rooms from RandomOneRoom.
            for (y = 0; y < MAX_Y; y++)
            {
                int yy1, xx1 ;
                yy1 = y * 2 + 1;
                for (x = 0; x < MAX_X; x++)
                {
                    xx1 = x * 2 + 1;
                    if (((st[yy1,xx1+1] & st[yy1,xx1-1] & st[yy1+1,xx1] & st[yy1-1,xx1] & 1)==1))
                    {
                        switch(mt.myNext()&3)
                        {
                            case 0 : st[yy1,xx1+1] = 2;break;
                            case 1 : st[yy1,xx1-1] = 2;break;
                            case 2 : st[yy1+1,xx1] = 2;break;
                            default:
                                st[yy1-1,xx1] = 2;break;
                        }
                    }
                }
            }
            // Border walls come last because Tile and other steps may have written border edges.
            // DeleteDoor also depends on them: a wall on the top or left border keeps it from
            // reading outside the array.
            for (x = 0; x < MAX_X; x++)
            {
                st[0, x * 2 + 1] = 1;
                st[MAX_Y * 2, x * 2 + 1] = 1;
            }
            for (x = 0; x < MAX_Y; x++)
            {
                st[x * 2 + 1, 0] = 1;
                st[x * 2 + 1, MAX_X * 2] = 1;
            }

            this.DeleteDoor(st);
            return st;
        }

        /// <summary>
        /// Keeps at most one door between each pair of rooms. Numbering mode 0 splits the floor at
        /// doors, so a room is a region joined by open edges. Doors are read from each cell's top
        /// and left sides and keyed by the (smaller, larger) room pair. Each door after the first
        /// for a pair becomes a wall. A door with one room on both sides counts as pair (g, g). The
        /// cells keep the mode-0 numbers.
        /// </summary>
        public void DeleteDoor(int[,] stg)
        {
            this.Numbering(stg, 0);
            int x, y;
            Dictionary<System.Drawing.Point, int> doors;
            doors = new Dictionary<System.Drawing.Point, int>();
            System.Drawing.Point pair;
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    int n1;
                    int n2;
                    if (stg[y * 2 + 1 - 1, x * 2 + 1] == 2)    // ドア
                    {
                        n1 = Math.Min(stg[y * 2 + 1, x * 2 + 1] / MAX_SZ, stg[y * 2 + 1 - 2, x * 2 + 1] / MAX_SZ);    // 上
                        n2 = Math.Max(stg[y * 2 + 1, x * 2 + 1] / MAX_SZ, stg[y * 2 + 1 - 2, x * 2 + 1] / MAX_SZ);
                        pair = new System.Drawing.Point(n1, n2);
                        if (!doors.ContainsKey(pair))
                        {
                            doors.Add(pair, 0);
                        }
                        else
                        {
                            stg[y * 2 + 1 - 1, x * 2 + 1] = 1;
                        }
                    }
                    if (stg[y * 2 + 1, x * 2 + 1 - 1] == 2)    // ドア
                    {
                        n1 = Math.Min(stg[y * 2 + 1, x * 2 + 1] / MAX_SZ, stg[y * 2 + 1, x * 2 + 1 - 2] / MAX_SZ);    // 左
                        n2 = Math.Max(stg[y * 2 + 1, x * 2 + 1] / MAX_SZ, stg[y * 2 + 1, x * 2 + 1 - 2] / MAX_SZ);
                        pair = new System.Drawing.Point(n1, n2);
                        if (!doors.ContainsKey(pair))
                        {
                            doors.Add(pair, 0);
                        }
                        else
                        {
                            stg[y * 2 + 1, x * 2 + 1 - 1] = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a floor of rectangular rooms. Room ids are painted into rooms. Edges between
        /// different ids become walls, or doors when a draw's low 3 bits hit one value, and edges
        /// inside a room stay 0. The outer border is always walled.
        /// </summary>
        public int[,] mode1(int _lv)
        {
            int x, y, i, w, h, px, py, retry, hit;
            int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
            int[,] rooms = new int[MAX_Y, MAX_X];
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_lv);
            st[0, 0] = _lv;
            retry = 0;
            // The first RM/2 rooms have sides 1..RS and are placed only where they overlap
            // nothing. A rejected room still uses up its id, since continue advances i.
            for (i = 0; i < RM / 2; i++)
            {
                w = 1 + mt.myNext() % RS;
                h = 1 + mt.myNext() % RS;
                px = mt.myNext() % (1 + MAX_X - w);
                py = mt.myNext() % (1 + MAX_Y - h);
                hit = 0;
                for (y = 0; y < h && hit == 0; y++)
                {
                    for (x = 0; x < w; x++)
                    {
                        if (rooms[y + py, x + px] != 0)
                        {
                            hit++;
                            break;
                        }
                    }
                }
                if (hit != 0)
                {
                    retry++;
                    if (retry < 200) continue;
                    retry = 0;
                }
                for (y = 0; y < h; y++)
                {
                    for (x = 0; x < w; x++)
                    {
                        rooms[y + py, x + px] = i + 1;
                    }
                }
            }
            // The remaining ids up to RM get rooms with sides 1..RS-1, painted regardless of
            // overlap, which cuts into earlier rooms.
            for (; i < RM; i++)
            {
                w = 1 + mt.myNext() % (RS - 1);
                h = 1 + mt.myNext() % (RS - 1);
                px = mt.myNext() % (1 + MAX_X - w);
                py = mt.myNext() % (1 + MAX_Y - h);
                for (y = 0; y < h; y++)
                {
                    for (x = 0; x < w; x++)
                    {
                        rooms[y + py, x + px] = i + 1;
                    }
                }
            }
            // Adds 3 to 5 straight strips with id RM, each 10 to 16 cells long. Odd i gives a
            // vertical strip 1 wide and even i a horizontal one 1 high, at offset 0, lines or
            // 2*lines. With lines = 4, that means column or row 0, 4 or 8.
            int lines = 3 + mt.myNext() % 3;
            for (i = 0; i < lines; i++)
            {
                w = MAX_X / 2 * 3 + mt.myNext() % RS;
                h = MAX_Y / 2 * 3 + mt.myNext() % RS;
                w %= MAX_X;
                h %= MAX_Y;
                px = mt.myNext() % (1 + MAX_X - w);
                py = mt.myNext() % (1 + MAX_Y - h);
                if ((i & 1) == 1)
                {
                    w = 1;
                    px = (mt.myNext() % 3) * lines;
                    px %= MAX_X;
                }
                else
                {
                    h = 1;
                    py = (mt.myNext() % 3) * lines;
                    py %= MAX_Y;
                }
                for (y = 0; y < h; y++)
                {
                    for (x = 0; x < w; x++)
                    {
                        rooms[y + py, x + px] = RM;
                    }
                }
            }
            // Each shared edge is written from both of its cells, each time with its own door
            // test, and the later write (right or lower cell) decides.
            for (y = 0; y < MAX_Y; y++)
            {
                int yy1, xx1;
                yy1 = y * 2 + 1;
                for (x = 0; x < MAX_X; x++)
                {
                    xx1 = x * 2 + 1;
                    if (x != 0)
                    {
                        if (rooms[y, x] != rooms[y, x - 1]) st[yy1, xx1 - 1] = (mt.myNext() & 7) == 1 ? 2 : 1;
                    }
                    else st[yy1, xx1 - 1] = 1;
                    if (x != MAX_X - 1)
                    {
                        if (rooms[y, x] != rooms[y, x + 1]) st[yy1, xx1 + 1] = (mt.myNext() & 7) == 2 ? 2 : 1;
                    }
                    else st[yy1, xx1 + 1] = 1;
                    if (y != 0)
                    {
                        if (rooms[y, x] != rooms[y - 1, x]) st[yy1 - 1, xx1] = (mt.myNext() & 7) == 3 ? 2 : 1;
                    }
                    else st[yy1 - 1, xx1] = 1;
                    if (y != MAX_Y - 1)
                    {
                        if (rooms[y, x] != rooms[y + 1, x]) st[yy1 + 1, xx1] = (mt.myNext() & 7) == 4 ? 2 : 1;
                    }
                    else st[yy1 + 1, xx1] = 1;
                }
            }
            return st;
        }

        /// <summary>
        /// Builds a floor as a random tree plus three spiral squares. conns holds the walls still
        /// standing per cell (1 up, 2 down, 4 left, 8 right), starting at 15. Three non-overlapping
        /// squares of side 3..5 get negative ids. mode2_find grows a tree from cell (0,0) over the
        /// remaining cells, and each square is walked as an inward spiral. Set bits become walls
        /// and cleared ones stay open.
        /// </summary>
        public int[,] mode2(int _sd)
        {
            int[,] rooms = new int[MAX_Y, MAX_X];
            int[,] conns = new int[MAX_Y, MAX_X];
            int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
            int x, y, size, px, py, areaval, xx, yy, hit;
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(_sd);
            st[0, 0] = _sd;
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    conns[y, x] = 15;
                }
            }
            List<Tuple<int, int, int>> areas = new List<Tuple<int, int, int>>();
            areaval = 3;
            // rooms[0,0] = 1 seeds the tree. It also keeps the squares off that cell, since a
            // square may only cover 0 cells.
            rooms[0, 0] = 1;
            x = 0;
            while (x < areaval)
            {
                size = mt.myNext() % 3 + 3;
                px = mt.myNext() % (MAX_X - size);
                py = mt.myNext() % (MAX_Y - size);
                hit = 0;
                for (yy = py; yy < py + size; yy++)
                {
                    for (xx = px; xx < px + size; xx++)
                    {
                        if (rooms[yy, xx] != 0)
                        {
                            hit = 1;
                            break;
                        }
                    }
                    if (hit == 1) break;
                }
                if (hit != 1)
                {
                    areas.Add(new Tuple<int, int, int>(size, px, py));
                    x++;
                    for (yy = py; yy < py + size; yy++)
                    {
                        for (xx = px; xx < px + size; xx++)
                        {
                            rooms[yy, xx] = x * -1;
                        }
                    }
                }
            }
            // Each call attaches one new cell, and the loop stops once no 0 cell borders the tree.
            while (mode2_find(rooms, conns, mt) != 0)
            {
            }
            // For each square, dir picks the start corner (0 top-left, 1 top-right, 2
            // bottom-right, 3 bottom-left) and the first heading. The walk clears the wall between
            // consecutive cells and turns clockwise when the next cell is not an unvisited square
            // cell. It stops when the turn also fails.
            foreach (var area in areas)
            {
                size = area.Item1;
                px = area.Item2;
                py = area.Item3;
                areaval = rooms[py, px];
                int dir;
                bool go = true;
                int no = 1;
                dir = mt.myNext() & 3;
                switch (dir)
                {
                    case 1:
                        px += size - 1;
                        break;
                    case 2:
                        px += size - 1;
                        py += size - 1;
                        break;
                    case 3:
                        py += size - 1;
                        break;
                }
                while (go)
                {
                    // Visited cells get positive numbers and no longer match areaval, which bends
                    // the walk inward.
                    rooms[py, px] = no++;
                    switch (dir)
                    {
                        case 0:
                            if (px != MAX_X && rooms[py, px + 1] == areaval)
                            {
                                conns[py, px] ^= 8;
                                px++;
                                conns[py, px] ^= 4;
                            }
                            else if (rooms[py + 1, px] == areaval) dir++;
                            else go = false;
                            break;
                        case 1:
                            if (py != MAX_Y && rooms[py + 1, px] == areaval)
                            {
                                conns[py, px] ^= 2;
                                py++;
                                conns[py, px] ^= 1;
                            }
                            else if (rooms[py, px - 1] == areaval) dir++;
                            else go = false;
                            break;
                        case 2:
                            if (px != 0 && rooms[py, px - 1] == areaval)
                            {
                                conns[py, px] ^= 4;
                                px--;
                                conns[py, px] ^= 8;
                            }
                            else if (rooms[py - 1, px] == areaval) dir++;
                            else go = false;
                            break;
                        case 3:
                            if (py != 0 && rooms[py - 1, px] == areaval)
                            {
                                conns[py, px] ^= 1;
                                py--;
                                conns[py, px] ^= 2;
                            }
                            else if (rooms[py, px + 1] == areaval) dir++;
                            else go = false;
                            break;
                    }
                    dir &= 3;
                }
            }
            for (y = 0; y < MAX_Y; y++)
            {
                for (x = 0; x < MAX_X; x++)
                {
                    if ((conns[y, x] & 1) == 1) st[y * 2 + 1 - 1, x * 2 + 1] = 1;
                    if ((conns[y, x] & 2) == 2) st[y * 2 + 1 + 1, x * 2 + 1] = 1;
                    if ((conns[y, x] & 4) == 4) st[y * 2 + 1, x * 2 + 1 - 1] = 1;
                    if ((conns[y, x] & 8) == 8) st[y * 2 + 1, x * 2 + 1 + 1] = 1;
                }
            }
            return st;
        }

        /// <summary>
        /// Lists every side where a tree cell (value &gt; 0) meets an untouched cell (0), and picks
        /// one at random. That cell gets the tree cell's value + 1, and the wall is cleared on both
        /// sides. Returns the candidate count before the step, or 0 when none are left. Square
        /// cells are negative, so they are never chosen.
        /// </summary>
        private int mode2_find(int[,] rooms, int[,] conns, MersenneTwisterRandom.MersenneTwister rd)
        {
            List<Tuple<int, int, int>> cand = new List<Tuple<int, int, int>>();
            int n;
            // The row loop is bounded by MAX_X, which relies on the grid being square.
            for (int y = 0; y < MAX_X; y++)
            {
                for (int x = 0; x < MAX_X; x++)
                {
                    if (rooms[y, x] > 0)
                    {
                        if (y != 0 && rooms[y - 1, x] == 0) cand.Add(new Tuple<int, int, int>(x, y, 1));
                        if (y != MAX_Y - 1 && rooms[y + 1, x] == 0) cand.Add(new Tuple<int, int, int>(x, y, 2));
                        if (x != 0 && rooms[y, x - 1] == 0) cand.Add(new Tuple<int, int, int>(x, y, 4));
                        if (x != MAX_X - 1 && rooms[y, x + 1] == 0) cand.Add(new Tuple<int, int, int>(x, y, 8));
                    }
                }
            }
            if (cand.Count() == 0) return 0;
            n = rd.myNext() % cand.Count();
            var c = cand[n];
            switch (c.Item3)
            {
                case 1:
                    rooms[c.Item2 - 1, c.Item1] = rooms[c.Item2, c.Item1] + 1;
                    conns[c.Item2, c.Item1] ^= 1;
                    conns[c.Item2 - 1, c.Item1] ^= 2;
                    break;
                case 2:
                    rooms[c.Item2 + 1, c.Item1] = rooms[c.Item2, c.Item1] + 1;
                    conns[c.Item2, c.Item1] ^= 2;
                    conns[c.Item2 + 1, c.Item1] ^= 1;
                    break;
                case 4:
                    rooms[c.Item2, c.Item1 - 1] = rooms[c.Item2, c.Item1] + 1;
                    conns[c.Item2, c.Item1] ^= 4;
                    conns[c.Item2, c.Item1 - 1] ^= 8;
                    break;
                case 8:
                    rooms[c.Item2, c.Item1 + 1] = rooms[c.Item2, c.Item1] + 1;
                    conns[c.Item2, c.Item1] ^= 8;
                    conns[c.Item2, c.Item1 + 1] ^= 4;
                    break;
            }
            return cand.Count();
        }

        /// <summary>
        /// Starts from mode2's tree floor, walls the border, then overlays RM/2 rectangular rooms.
        /// Each room's outline becomes walls, with some outline edges off the grid border turned
        /// into doors. Edges inside a room keep the mode2 layout.
        /// </summary>
        public int[,] mode4(int seed)
        {
            int[,] st = mode2(seed);
            int[,] rooms = new int[MAX_Y, MAX_X];
            MersenneTwisterRandom.MersenneTwister mt = new MersenneTwisterRandom.MersenneTwister(seed);
            st[0, 0] = seed;
            int x, y;
            for (x = 0; x < MAX_X; x++)
            {
                st[0, x * 2 + 1] = 1;
                st[MAX_Y * 2, x * 2 + 1] = 1;
            }
            for (y = 0; y < MAX_Y; y++)
            {
                st[y * 2 + 1, 0] = 1;
                st[y * 2 + 1, MAX_X * 2] = 1;
            }
            int i, w, h, px, py, hit;
            int retry = 0;
            i = 0;
            // Unlike mode1, a rejected room does not use up an id, since i advances only on
            // placement. After 200 rejections since the last placement, the next rectangle is
            // placed even if it overlaps, which keeps the loop finite.
            while (i < RM / 2)
            {
                w = 1 + mt.myNext() % RS;
                h = 1 + mt.myNext() % RS;
                px = mt.myNext() % (1 + MAX_X - w);
                py = mt.myNext() % (1 + MAX_Y - h);
                hit = 0;
                for (y = 0; y < h && hit == 0; y++)
                {
                    for (x = 0; x < w; x++)
                    {
                        if (rooms[y + py, x + px] != 0)
                        {
                            hit++;
                            break;
                        }
                    }
                }
                if (hit != 0)
                {
                    retry++;
                    if (retry < 200) continue;
                    retry = 0;
                }
                for (y = 0; y < h; y++)
                {
                    for (x = 0; x < w; x++)
                    {
                        rooms[y + py, x + px] = i + 1;
                    }
                }
                List<System.Drawing.Point> walls = new List<System.Drawing.Point>();
                System.Drawing.Point p;
                for (x = 0; x < w; x++)
                {
                    st[py * 2, (x + px) * 2 + 1] = 1;
                    p = new System.Drawing.Point((x + px) * 2 + 1, py * 2);
                    // Positions on the grid border are not listed, so they stay walls.
                    if (p.Y != 0) walls.Add(p);
                    st[(py + h) * 2, (x + px) * 2 + 1] = 1;
                    p = new System.Drawing.Point((x + px) * 2 + 1, (py + h) * 2);
                    if (p.Y != MAX_Y * 2) walls.Add(p);
                }
                for (y = 0; y < h; y++)
                {
                    st[(y + py) * 2 + 1, px * 2] = 1;
                    p = new System.Drawing.Point(px * 2, (y + py) * 2 + 1);
                    if (p.X != 0) walls.Add(p);
                    st[(y + py) * 2 + 1, (px + w - 1) * 2 + 2] = 1;
                    p = new System.Drawing.Point((px + w - 1) * 2 + 2, (y + py) * 2 + 1);
                    if (p.X != MAX_X * 2) walls.Add(p);
                }
                // walls.Count/4 is integer division before 0.8 is added, so Math.Floor returns
                // that quotient. A room with 10 listed edges gets floor(2.8) = 2 doors, and fewer
                // than 4 edges give none.
                int doors = (int)Math.Floor(0.8 + walls.Count / 4);
                y = 0;
                // All listed edges were just set to 1, and doors never exceeds walls.Count/4, so
                // enough unpicked edges remain for the loop to finish.
                while (y < doors)
                {
                    x = mt.myNext() % walls.Count;
                    if (st[walls[x].Y, walls[x].X] != 2)
                    {
                        st[walls[x].Y, walls[x].X] = 2;
                        y++;
                    }
                }
                i++;
                retry = 0;
            }
            return st;
        }
    }
}
