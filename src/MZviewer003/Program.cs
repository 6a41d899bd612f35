using System;
using System.Text;

namespace MZviewer003
{
    /// <summary>
    /// Prints every floor of the level's set as text, one character per array element.
    /// 使い方: MZviewer003 [レベル] (省略時は 1)
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int lv = args.Length > 0 ? int.Parse(args[0]) : 1;
            CMaze mz = new CMaze(lv);
            for (int i = 0; i < mz.labyrinth.Count; i++)
            {
                int[,] st = mz.labyrinth[i];
                // cur is matched by reference, marking the floor of the level asked for.
                Console.WriteLine("level " + (mz.start_lv + i).ToString() + (st == mz.cur ? " (cur)" : ""));
                for (int y = 0; y < st.GetLength(0); y++)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int x = 0; x < st.GetLength(1); x++)
                    {
                        // Both indices even is a pillar, both odd a room, one of each a passage;
                        // room (0,0) is element [1,1].
                        if ((y & 1) == 0 && (x & 1) == 0)
                            sb.Append('#');     //柱
                        else if ((y & 1) == 1 && (x & 1) == 1)
                            sb.Append(" S>B<"[st[y, x]]);   //部屋: 1-入口, 2-下り階段, 3-ボス, 4-上り階段
                        else
                            sb.Append(" #+"[st[y, x]]);     //通路: 0-なし, 1-壁, 2-扉
                    }
                    Console.WriteLine(sb.ToString());
                }
            }
        }
    }
}
