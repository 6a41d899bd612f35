/*
 * Builds floor grids from a level number and links them. make1st makes one floor: it picks a
 * layout by level, adds shapes as the level rises, walls the boss room, opens a door in each fully
 * walled cell and drops extra doors. A floor is an int grid of (2*MAX_Y+1) by (2*MAX_X+1): odd-odd
 * entries are room cells, entries between them are walls (0 open, 1 wall, 2 door), and [0,0] holds
 * the level that the helpers seed from. The constructor groups levels into floors, flood-fills
 * room cells into groups stored as group*MAX_SZ+distance, opens doors between groups, places
 * stairs and reuses cleared room cells as markers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MakeMaze
{
	/// <summary>
	/// Holds one run of consecutive levels as floors. Construct it with a level; cur is then that
	/// level's floor, and the other floors of the run sit beside it in labyrinth.
	/// </summary>
	public class CMaze{
		/// <summary>
		/// Shares its array with the labyrinth entry for the requested level, so writes through
		/// either one show in both.
		/// </summary>
		public int[,] cur ;
		/// <summary>
		/// Floor grids in level order: index i holds level start_lv+i. Most methods below take one
		/// of these grids and change it in place.
		/// </summary>
		public List<int[,]> labyrinth	;
		/// <summary>
		/// Each entry is a floor index and the grid point of a room cell. The constructor writes 2
		/// at that point on floor Item1 and 4 at the same point on floor Item1+1.
		/// </summary>
		public List<Tuple<int,Point>> kaidan ;
		/// <summary>
		/// Keyed by (floor index, group number). MakeGroupInfo rebuilds it from scratch, so after a
		/// door is opened it still describes the older grid until the next rebuild.
		/// </summary>
		public Dictionary<Tuple<int,int>,GRPInfo> ginf	;

		/// <summary>
		/// start_lv and end_lv are the first and last level held, both inclusive, so
		/// end_lv-start_lv+1 equals labyrinth.Count.
		/// </summary>
		public int start_lv;
		public int end_lv;
		/// <summary>
		/// Returns the number of floors per run and the first level of the band. Levels below 4
		/// stand alone; 4-9 go in pairs, 10-18 in threes, 19-30 in fours and 31 on in fives.
		/// Example: 14 gives (3,10), so it shares a run with 13 and 15.
		/// </summary>
		public Tuple<int,int> calcu(int _lv ){
			if(_lv<4){
				return new Tuple<int, int>(1,0);
			}

			if(_lv<10){
				return new Tuple<int, int>(2,4);
			}
			if(_lv<19){
				return new Tuple<int, int>(3,10);
			}
			if(_lv<31){
				return new Tuple<int, int>(4,19);
			}
			return new Tuple<int, int>(5,31);
		}


		//部屋の数についての設定
		public int MAX_X = 20 ;
		/// <summary>
		/// MAX_X counts room cells per row and MAX_Y per column. Some Y bounds below are written
		/// with MAX_X, and Shikitsume walks 2x2 blocks, so the two values are kept equal and even.
		/// In a numbered grid a value v means group v/MAX_SZ at step v%MAX_SZ.
		/// </summary>
		public int MAX_Y = 20 ;

		//軸にかかわらず最大マス数
		public int MAX_SZ = 400 ;

		//部屋構築について
		public int RM = 70 ;
		/// <summary>
		/// RM is how many rectangles mode1 and mode4 try to lay. RS bounds their side lengths:
		/// 1..RS, or 1..RS-1 for the second, overlapping half in mode1.
		/// </summary>
		public int RS = 7  ;



		/// <summary>
		/// Leaves labyrinth, ginf and kaidan null, so MakeGroupInfo and MultiCorrect need the level
		/// constructor. The per-grid helpers need only MAX_X and MAX_Y.
		/// </summary>
		public CMaze(){
		}


		/// <summary>
		/// Builds the whole run that holds lv. Example: lv=14 gives calcu (3,10) and
		/// choice=(14-10)%3=1. The floors are then levels 13, 14 and 15, start_lv is 13, end_lv is
		/// 15 and cur is labyrinth[1].
		/// </summary>
		public CMaze(int lv){ 
			Tuple<int ,int> lvSet = calcu(lv);
			labyrinth = new List<int[,]> ();
			int choice = (lv-lvSet.Item2) % lvSet.Item1 ;
			for(int i=0 ; i<lvSet.Item1 ;i++){
				labyrinth.Add(make1st(lv-choice+i));
			}
			start_lv = lv-choice ;
			end_lv = lv - choice + lvSet.Item1 - 1 ;
			// ginf must exist before singleCorrect, which walks it. MultiCorrect also reads
			// start_lv, which is set just above.
			MakeGroupInfo();
			if(lvSet.Item1==1){
				// With a single floor, a door is opened at each group's farthest cell. If groups
				// remain, one is opened at each start cell, and if more than one group is still
				// left, one door is opened for every pair of groups sharing a wall.
				singleCorrect(labyrinth[0],0);
				if(ginf.Count!=1)singleCorrect(labyrinth[0],1);
				if(ginf.Count!=1)singleCorrect2(labyrinth[0]);
				// Clears every room cell to 0, so the markers written next are the only non-zero
				// room values. A room cell (x,y) sits at grid entry [y*2+1, x*2+1].
				Numbering (labyrinth[0],99);
				Point bp = BossPoint(lv);
				Point ppbp = BossPoint(lv-1);
				labyrinth[0][bp.Y*2+1,bp.X*2+1]=3;
				// Written after the boss marker, so if both points fall on one cell, that cell
				// ends up 1.
				labyrinth[0][ppbp.Y*2+1,ppbp.X*2+1]=1;
			}else{
				// With several floors, MultiCorrect supplies the doors and stairs. Markers are
				// written afterwards because Numbering clears room cells.
				MultiCorrect();
				for(int i=0 ; i<lvSet.Item1 ;i++){
					Numbering (labyrinth[i],99);

					Point bp = BossPoint(lv-choice+i);
					Point ppbp = BossPoint(lv-choice+i-1);
					labyrinth[i][bp.Y*2+1,bp.X*2+1]=3;
					labyrinth[i][ppbp.Y*2+1,ppbp.X*2+1]=1;
				}
				// Stairs are written last, so they win over boss markers on the same cell.
				foreach(var aa in kaidan){
					labyrinth[aa.Item1][aa.Item2.Y,aa.Item2.X]=2;
					labyrinth[aa.Item1+1][aa.Item2.Y,aa.Item2.X]=4;
				}
			}

			// choice is the index of lv within the run, so cur is lv's own floor.
			cur = labyrinth[choice];
		}

		/// <summary>
		/// Links the floors of a run in place. It reopens small groups, picks stair points and
		/// joins the groups on each floor. It then walls each boss room with one random door and
		/// repeats the joining for up to nine more passes until every floor is one group. It writes
		/// only doors and boss walls.
		/// </summary>
		public void MultiCorrect(){



			// Seeded from start_lv, which make1st stored at labyrinth[0][0,0].
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(labyrinth[0][0,0]);
			// Five slots cover the largest run calcu gives. bp holds each floor's boss cell and
			// ppbp the previous level's boss cell, both turned into grid coordinates in the loop
			// below.
			Point[] ppbp = new Point[5];
			Point[] bp = new Point[5];
			int lv = start_lv ;
			for(int i=0 ;i<labyrinth.Count ;i++){
				bp[i] = BossPoint(lv);
				bp[i].X = bp[i].X*2+1;
				bp[i].Y = bp[i].Y*2+1;
				ppbp[i] = BossPoint(lv-1);
				ppbp[i].X = ppbp[i].X*2+1;
				ppbp[i].Y = ppbp[i].Y*2+1;
				lv++;
			}


			//行き止まりの除去(非BOSS)であり復活となる
			foreach(var check in ginf){
				// Each group of up to ten cells gets one random door candidate next to its start
				// or end cell. The coordinate tests keep candidates off the outer wall.
				if(check.Value.cnt<=10){
					List<Point> bufp = new List<Point> ();
					if(check.Value.start.X!=1){
						bufp.Add(new Point(check.Value.start.X-1,check.Value.start.Y));
					}
					if(check.Value.start.X!=MAX_X*2-1){
						bufp.Add(new Point(check.Value.start.X+1,check.Value.start.Y));
					}
					if(check.Value.start.Y!=1){
						bufp.Add(new Point(check.Value.start.X,check.Value.start.Y-1));
					}
					if(check.Value.start.Y!=MAX_X*2-1){
						bufp.Add(new Point(check.Value.start.X,check.Value.start.Y+1));
					}

					if(check.Value.end.X!=1){
						bufp.Add(new Point(check.Value.end.X-1,check.Value.end.Y));
					}
					if(check.Value.end.X!=MAX_X*2-1){
						bufp.Add(new Point(check.Value.end.X+1,check.Value.end.Y));
					}
					if(check.Value.end.Y!=1){
						bufp.Add(new Point(check.Value.end.X,check.Value.end.Y-1));
					}
					if(check.Value.end.Y!=MAX_X*2-1){
						bufp.Add(new Point(check.Value.end.X,check.Value.end.Y+1));
					}

					// Only a wall (1) becomes a door. A pick that lands on an open slot or an
					// existing door changes nothing.
					int select = rd.myNext() % bufp.Count;
					if(labyrinth[check.Value.floor][bufp[select].Y,bufp[select].X]==1){
						labyrinth[check.Value.floor][bufp[select].Y,bufp[select].X]=2;
					}




				}
			}
			//groupの再登録

			MakeGroupInfo();
			//繋がる可能性のあるグループの生成
			kaidan  = new List<Tuple<int, Point>> ();
			// Stair candidates are groups not on the last floor whose end is at least MAX_X/4 (5)
			// steps from their start. Both ends must lie outside a box of range 6 grid entries,
			// which is three cells, around this floor's boss, the next floor's boss and this
			// floor's previous boss.
			foreach(var check in ginf){
				if(check.Value.floor!=labyrinth.Count-1 && check.Value.end_val-check.Value.start_val>=MAX_X/4){
					if(!AroundPoint(bp[check.Value.floor],check.Value.start,6) && !AroundPoint(bp[check.Value.floor+1],check.Value.start,6) && !AroundPoint(ppbp[check.Value.floor],check.Value.start,6)){
						if(!AroundPoint(bp[check.Value.floor],check.Value.end,6) && !AroundPoint(bp[check.Value.floor+1],check.Value.end,6) && !AroundPoint(ppbp[check.Value.floor],check.Value.end,6)){
							// fg2 and fg3 are the next floor's groups under the two ends. Stairs
							// go in only when these differ, so the pair lands in two separate
							// areas on the next floor.
							int fg2 = labyrinth[check.Value.floor+1][check.Value.start.Y,check.Value.start.X]/MAX_SZ;
							int fg3 = labyrinth[check.Value.floor+1][check.Value.end.Y,check.Value.end.X]/MAX_SZ;
							if( fg2 != fg3){
								// Skips a point already listed as a stair from the floor below,
								// where it will be marked 4, so one cell is not both an arrival
								// and a departure. The check sees only entries added earlier in
								// this loop.
								if(!kaidan.Contains(new Tuple<int,Point>( check.Value.floor-1,check.Value.start))){
									kaidan.Add(new Tuple<int,Point>(check.Value.floor,check.Value.start));
								}
								if(!kaidan.Contains(new Tuple<int,Point>( check.Value.floor-1,check.Value.end))){
									kaidan.Add(new Tuple<int,Point>(check.Value.floor,check.Value.end));
								}
							}
						}
					}
				}
			}

			//グループ１の確認
			for(int i=0 ;i<labyrinth.Count ;i++){
				// Joining pass: reached starts with the group under the previous boss, and each
				// unreached group met in row-major order gets a door to a neighbour through
				// ConnectRoom. Group numbers come from the last MakeGroupInfo and are not
				// refreshed as doors open, so one pass need not merge everything.
				Dictionary<int,int> reached = new Dictionary<int, int>();
				int grp = labyrinth[i][ppbp[i].Y,ppbp[i].X]/MAX_SZ;
				reached.Add(grp,1);
				for(int j=0 ;j<MAX_Y ;j++){
					for(int k=0 ;k<MAX_X ;k++){
						grp = labyrinth[i][j*2+1,k*2+1]/MAX_SZ;
						if(!reached.ContainsKey(grp)){
							reached.Add(grp,1);
							// The neighbour group is added too, so a later cell of that group does
							// not trigger a second door in this pass.
							int other = ConnectRoom(labyrinth[i],reached,grp);
							if(other!=-1 && !reached.ContainsKey(other) ){
								reached.Add(other,1);
							}
						}
					}
				}
				lv++;
			}



			// Counts the rounds of the loop below. At 10 the loop stops, which allows at most nine
			// more joining passes.
			int myLoop =0;
			//エレベーターとそのひとつ下の中継点の生成
			List<Point> bossDoors = new List<Point> ();
			// Walls the boss room on all four sides and then opens one of them at random. The joining
			// below comes after it, so an area that was reached only through the boss room is joined
			// again, at times by another door into the boss room.
			for(int lvc =0 ;lvc<labyrinth.Count ; lvc++){
				labyrinth[lvc][bp[lvc].Y+1,bp[lvc].X]=1;
				labyrinth[lvc][bp[lvc].Y-1,bp[lvc].X]=1;
				labyrinth[lvc][bp[lvc].Y,bp[lvc].X+1]=1;
				labyrinth[lvc][bp[lvc].Y,bp[lvc].X-1]=1;
				bossDoors = new List<Point> ();
				if(bp[lvc].X != 1){
					bossDoors.Add(new Point(bp[lvc].X-1,bp[lvc].Y));
				}
				if(bp[lvc].X != MAX_X*2-1){
					bossDoors.Add(new Point(bp[lvc].X+1,bp[lvc].Y));
				}
				if(bp[lvc].Y != 1){
					bossDoors.Add(new Point(bp[lvc].X,bp[lvc].Y-1));
				}
				if(bp[lvc].Y != MAX_Y*2-1){
					bossDoors.Add(new Point(bp[lvc].X,bp[lvc].Y+1));
				}
				int pick = rd.myNext() % bossDoors.Count ;
				labyrinth[lvc][bossDoors[pick].Y,bossDoors[pick].X]=2;
			}
			// Ends once ginf holds exactly one group per floor. Each floor always has at least one
			// group, so the count equals labyrinth.Count only in that case.
			while(true){
				MakeGroupInfo();
				if(ginf.Count==labyrinth.Count)break;
				if(++myLoop>=10)break;
				for(int i=0 ;i<labyrinth.Count ;i++){
					Dictionary<int,int> reached = new Dictionary<int, int>();
					int grp = labyrinth[i][ppbp[i].Y,ppbp[i].X]/MAX_SZ;
					reached.Add(grp,1);
					for(int j=0 ;j<MAX_Y ;j++){
						for(int k=0 ;k<MAX_X ;k++){
							grp = labyrinth[i][j*2+1,k*2+1]/MAX_SZ;
							if(!reached.ContainsKey(grp)){
								reached.Add(grp,1);
								int other = ConnectRoom(labyrinth[i],reached,grp);
								if(other!=-1 && !reached.ContainsKey(other) ){
									reached.Add(other,1);
								}
							}
						}
					}
					lv++;
				}
			}
		}

		/// <summary>
		/// Opens a door between group and a touching group, choosing a group not yet in reached first.
		/// Only left and upper neighbours are scanned. Returns the other group, or -1 when nothing
		/// touches it. Writes into st directly.
		/// </summary>
		public int ConnectRoom(int[,] st,Dictionary<int,int> reached,int group){

			// Scans every cell of group but looks only left and up. A group whose cells touch
			// other groups only to the right or below, such as one in the top-left corner,
			// therefore gets -1. The door is written whatever the slot held before.
			int xx,yy,grp;
			List<Tuple<int,Point> > toReached = new List<Tuple<int, Point>> ();
			List<Tuple<int,Point> > toNew = new List<Tuple<int, Point>> ();

			for(yy=0 ;yy<MAX_Y ;yy++){
				for(xx=0 ;xx<MAX_X ;xx++){
					grp = st[yy*2+1,xx*2+1]/MAX_SZ ;
					if(group == grp){
						if (xx!=0){
							grp = st[yy*2+1,(xx-1)*2+1]/MAX_SZ ;
							if(grp!=group ){
								if(reached.ContainsKey(grp)){
									toReached.Add(new Tuple<int, Point>( grp, new Point(xx*2+1-1,yy*2+1) ));
								}else{
									toNew.Add(new Tuple<int, Point>( grp, new Point(xx*2+1-1,yy*2+1) ));
								}
							}
						}
						if(yy!=0){
							grp = st[(yy-1)*2+1,xx*2+1]/MAX_SZ ;
							if(grp!=group ){
								if(reached.ContainsKey(grp)){
									toReached.Add(new Tuple<int, Point>(grp, new Point(xx*2+1,yy*2+1-1) ));
								}else{
									toNew.Add(new Tuple<int, Point>(grp, new Point(xx*2+1,yy*2+1-1) ));
								}

							}
						}
					}
				}
			}
			// In each list the first entry in row-major scan order wins, so the result is fixed
			// for a given grid.
			if(toNew.Count!=0){
				st[toNew[0].Item2.Y,toNew[0].Item2.X] = 2 ;
				return toNew[0].Item1 ;
			}
			if(toReached.Count!=0){
				st[toReached[0].Item2.Y,toReached[0].Item2.X] = 2 ;
				return toReached[0].Item1 ;
			}

			return -1 ;
		}
		/// <summary>
		/// True when pt lies in the square of half-width range around center, edges included.
		/// Example: center (11,11) with range 6 covers 5..17 on both axes.
		/// </summary>
		public bool AroundPoint(Point center,Point pt , int range){
			if(center.X - range <= pt.X && pt.X <= center.X+range && center.Y-range <= pt.Y && pt.Y <= center.Y+range){
				return true ;
			}
			return false;
		}

		//一本道の対策 ドアを開ける
		public void singleCorrect2(int[,] _st){
			// Opens one random door for every pair of different groups that share at least one
			// wall. Groups from MakeGroupInfo are split only by walls (1), so every slot between
			// two groups is a candidate.
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_st[0,0]);
			// Keys are (lower group, higher group), so a wall found from either side lands in the
			// same list. Looking only left and up from each cell finds each shared wall once.
			Dictionary<Tuple<int,int>, List<Point> > walls = new Dictionary<Tuple<int, int>, List<Point>>();
			for(int y=0 ;y<MAX_Y ;y++){
				for(int x=0 ;x<MAX_X ;x++){
					int grp = _st[y*2+1,x*2+1]/MAX_SZ ;
					if(x!=0){
						if(_st[y*2+1,x*2+1-1]==1){
							int grp_l = _st[y*2+1,(x-1)*2+1]/MAX_SZ ;
							if(grp != grp_l ){
								int lo = Math.Min(grp,grp_l);
								int hi = Math.Max(grp,grp_l);
								if(walls.ContainsKey(new Tuple<int,int>(lo,hi ))){
									walls[new Tuple<int,int>(lo,hi ) ].Add(new Point(x*2+1-1,y*2+1) );
								}else {
									List<Point> list = new List<Point>();
									list.Add(new Point(x*2+1-1,y*2+1) );
									walls.Add(new Tuple<int, int>(lo, hi),list );
								}
							}
						}
					}




					if(y!=0){
						if(_st[y*2+1-1,x*2+1]==1){
							int grp_u = _st[(y-1)*2+1,x*2+1]/MAX_SZ ;
							if(grp != grp_u ){
								int lo = Math.Min(grp,grp_u);
								int hi = Math.Max(grp,grp_u);
								if(walls.ContainsKey(new Tuple<int,int>(lo,hi ))){
									walls[new Tuple<int,int>(lo,hi ) ].Add(new Point(x*2+1,y*2+1-1) );
								}else {
									List<Point> list = new List<Point>();
									list.Add(new Point(x*2+1,y*2+1-1) );
									walls.Add(new Tuple<int, int>(lo, hi),list );
								}
							}
						}
					}



				}
			}
			// One door per pair, picked among that pair's walls by a single draw.
			foreach(var pair in walls){
				Point door =  pair.Value[rd.myNext() % pair.Value.Count] ;
				_st[door.Y,door.X]=2;
			}
		}
		//の行き止まりと調整 cmc = 0 end / cmc = 1 start
		public void singleCorrect(int[,] _st , int cmc){
			// cmc picks the cell examined in each group: 0 takes its end (highest distance) and 1
			// its start. cmc also shifts the seed, so the two calls draw differently. Groups come
			// from ginf, so MakeGroupInfo must have run.
			MersenneTwisterRandom.MersenneTwister rdr = new MersenneTwisterRandom.MersenneTwister(_st[0,0]+cmc);
			foreach(var info in ginf){
				Point test =info.Value.start ;
				if(cmc==0){
					test = info.Value.end ;
				}
				// The neighbours are the room cells two entries away. -1 marks a side at the
				// grid's edge and is never a room value after Numbering.
				int cell = _st[test.Y,test.X];
				int above =-1;
				int below =-1;
				int left =-1;
				int right =-1;
				if( test.Y != 1){
					above = _st[test.Y-2,test.X];
				}
				if(test.Y != MAX_Y * 2 - 1){
					below = _st[test.Y+2,test.X];
				}
				if( test.X != 1){
					left = _st[test.Y,test.X-2];
				}
				if(test.X != MAX_X * 2 - 1){
					right = _st[test.Y,test.X+2];
				}
				List<Point> doors = new List<Point>();
				// A door goes only toward a neighbour in another group. A cell whose neighbours
				// all share its group gets none.
				if(above != -1 && cell/MAX_SZ != above/MAX_SZ){
					doors.Add(new Point(test.X,test.Y-1));
				}
				if(below != -1 && cell/MAX_SZ != below/MAX_SZ){
					doors.Add(new Point(test.X,test.Y+1));
				}
				if(left != -1 && cell/MAX_SZ != left/MAX_SZ){
					doors.Add(new Point(test.X-1,test.Y));
				}
				if(right != -1 && cell/MAX_SZ != right/MAX_SZ){
					doors.Add(new Point(test.X+1,test.Y));
				}
				if (doors.Count != 0){
					int pick = rdr.myNext() % doors.Count ;
					_st[doors[pick].Y,doors[pick].X] = 2 ;
				}



		}	
			// Regroups every floor, so the caller's ginf.Count check sees the doors just opened.
			MakeGroupInfo();
		}



		/// <summary>
		/// Summary of one group: start and end are the grid points of its lowest and highest
		/// distance values, cnt is its cell count and floor its labyrinth index.
		/// </summary>
		public class GRPInfo{
			public Point start ;
			public int start_val ;
			public Point end ;
			public int end_val ;
			public int cnt ;
			public int floor;
			/// <summary>
			/// Fixed-width text of floor, cell count and both ends with their values, for
			/// inspecting groups.
			/// </summary>
			public override string ToString(){
				
				return "("+floor.ToString().PadLeft(2)+")"+" cnt:"+cnt.ToString().PadLeft(3)+ " s:("+start.X.ToString().PadLeft(2)+","+start.Y.ToString().PadLeft(2)+")<"+start_val.ToString().PadLeft(2)+"> e:("+end.X.ToString().PadLeft(2)+","+end.Y.ToString().PadLeft(2)+")<"+end_val.ToString().PadLeft(2)+">";
			}
		}



		//group 情報 start 始点座標 end 終点座標 cnt 部屋要素
	
		public void MakeGroupInfo(){
			// Rebuilds ginf for all floors. Numbering 99 clears room cells first because Numbering
			// labels only cells that are 0. Mode 2 then numbers each group from its far cell, so
			// start_val is 1 and end is the cell farthest from it.
			ginf = new Dictionary<Tuple<int, int>, GRPInfo>() ;
			for(int i=0 ;i<labyrinth.Count ;i++){
				Numbering(labyrinth[i],99);
				Numbering(labyrinth[i],2);
				MakeGroupInfoSub(labyrinth[i],i);

			}

		}
		
		/// <summary>
		/// Folds one numbered floor into ginf under the key (_f, group). The comparisons are
		/// strict, so a tie keeps the earlier cell in row-major order.
		/// </summary>
		public void MakeGroupInfoSub(int[,] stg , int _f) {
			for(int i=1 ;i<MAX_Y*2+1 ;i+=2 ){
				for(int j=1 ;j<MAX_X*2+1 ;j+=2){
					if (-1 != stg[i,j]){
						// Example: 806 is group 2 (806/400) with value 6, which is five steps from
						// the group's start cell holding 801.
						int grp = stg[i,j]/MAX_SZ ;
						int val = stg[i,j]%MAX_SZ ;

						GRPInfo info;
						if(ginf.ContainsKey(new Tuple<int,int>(_f,grp) )){
							info = ginf[new Tuple<int,int>(_f,grp)];
							info.cnt++;
							if(info.start_val>val ){
								info.start = new Point(j,i);
								info.start_val = val;
							}
							if(info.end_val<val ){
								info.end = new Point(j,i);
								info.end_val = val;
							}

							ginf[new Tuple<int,int>(_f,grp) ] = info ;

						}else{
							info = new GRPInfo();
							info.floor = _f;
							info.cnt = 1;
							info.start = new Point (j,i);
							info.end = new Point (j,i);
							info.start_val = val ;
							info.end_val =val;
							ginf.Add(new Tuple<int,int>(_f,grp) ,info);
						}
					}
				}
			}

		}

		//四隅かどうかの判定のとこ　BOSS判定に採用
		public int zoneL(int MAXX,int MAXY, int _x , int _y){
			// Splits an area into four triangles along its diagonals for roteto_L: 3 right, 2 top,
			// 1 bottom, 0 left, with the centre cell forced to 0. Cells on a diagonal are handed
			// to one side. Example in 5x5: (x=4,y=0) scores 2+1-1=2, so it is top; (1,1) scores
			// 2-2=0, so it is left.
			int ss = 0 ;
			if(_x>=_y){
				ss +=2;
				//L反対
				if(_x<MAXX/2 && _x==_y){
					ss -=2 ;
				}
			}
			if(_x >= MAXY-_y -1 ){
				ss +=1;
				//L反対
				if(_y<MAXY/2 && _x==MAXY-_y-1 ){
					ss -=1 ;
				}
			}
			if(_y==MAXY/2 && _x==MAXX/2 ){
				ss =0;
			}

			return ss ;
		}
		/// <summary>
		/// Same split as zoneL, but the diagonal cells in the other halves are reassigned, which
		/// suits roteto_R's clockwise flow. Example in 5x5: (x=3,y=3) scores 2-2+1=1, so it is
		/// bottom.
		/// </summary>
		public int zoneR(int MAXX,int MAXY, int _x , int _y){
			int ss = 0 ;
			if(_x>=_y){
				ss +=2;
				//L反対
				if(_x>MAXX/2 && _x==_y){
					ss -=2 ;
				}
			}
			if(_x >= MAXY-_y -1 ){
				ss +=1;
				//L反対
				if(_y>MAXY/2 && _x==MAXY-_y-1 ){
					ss -=1 ;
				}
			}
			if(_y==MAXY/2 && _x==MAXX/2 ){
				ss =0;
			}

			return ss ;
		}

		//渦巻き関連
		public void roteto_L( int[,]  _rooms , int _nn) {
			// Grows every cell whose step (value%100) equals _nn into one neighbour, writing
			// value+1. The hundreds digit keeps the seed and the rest counts steps. Cells written
			// in this pass are at step _nn+1, so they do not grow again until the next call. The
			// flow is counter-clockwise: the right side goes up, the top goes left, the left goes
			// down and the bottom goes right.
			int _MY = _rooms.GetLength(0);
			int _MX = _rooms.GetLength(1); 
			for(int i=0 ;i<_MY ; i++){
				for(int j=0 ;j<_MX ; j++){
					//作業の下準備
					if( _rooms[i,j] %100 == _nn){
						int _nm = _rooms[i,j];

						switch(zoneL(_MX,_MY,j,i)){
						case 3 : 
							if(_rooms[i-1,j]==0){
								_rooms[i-1,j] = _nm+1;
							}else{
								_rooms[i,j-1] = _nm+1;
							}
							break;
						case 0 : 
							if(_rooms[i+1,j]==0){
								_rooms[i+1,j] = _nm+1;
							}else{
								_rooms[i,j+1] = _nm+1;
							}
							break;
						case 2 :
							if(_rooms[i,j-1]==0){
								_rooms[i,j-1] = _nm+1;
							}else{
								_rooms[i+1,j] = _nm+1;
							}
							break;
						case 1 :
							if(_rooms[i,j+1]==0){
								_rooms[i,j+1] = _nm+1;
							}else{
								_rooms[i-1,j] = _nm+1;
							}
							break;
						default :
							break;
						}
					}
				}
			}

		}


		/// <summary>
		/// Clockwise counterpart of roteto_L using zoneR: the left side goes up, the top goes
		/// right, the right side goes down and the bottom goes left. Each case falls back to a
		/// second direction when the first cell is taken.
		/// </summary>
		public void roteto_R( int[,]  _rooms , int _nn) {
			int _MY = _rooms.GetLength(0);
			int _MX = _rooms.GetLength(1); 
			for(int i=0 ;i<_MY ; i++){
				for(int j=0 ;j<_MX ; j++){
					//作業の下準備
					if( _rooms[i,j] %100 == _nn){
						int _nm = _rooms[i,j];

						switch(zoneR(_MX,_MY,j,i)){
						case 0 : 
							if(_rooms[i-1,j]==0){
								_rooms[i-1,j] = _nm+1;
							}else{
								_rooms[i,j+1] = _nm+1;
							}
							break;
							
						case 1 : 
							if(_rooms[i,j-1]==0){
								_rooms[i,j-1] = _nm+1;
							}else{
								_rooms[i-1,j] = _nm+1;
							}
							break;
							
						case 2 :
							if(_rooms[i,j+1]==0){
								_rooms[i,j+1] = _nm+1;
							}else{
								_rooms[i+1,j] = _nm+1;
							}
							break;
			
						case 3 :
							if(_rooms[i+1,j]==0){
								_rooms[i+1,j] = _nm+1;
							}else{
								_rooms[i,j-1] = _nm+1;
							}
							break;
						default :
							break;
						}
					}
				}
			}
			
		}
		/// <summary>
		/// True when _a and _b differ by more than sa; callers use it to place a wall between
		/// labels that are not close. With sa=1, 105 and 106 stay open but 105 and 108 are walled;
		/// with sa=0, any difference is walled.
		/// </summary>
		public bool Judge(int _a ,int _b , int sa = 5 ){
			_a = Math.Abs(_a-_b);
			if(_a>sa)return true;
			return false;
		}

		/// <summary>
		/// Redraws the walls inside _rct as spirals grown from seed cells. _md 0..7 picks corner
		/// seeds: 0 all four, 1 three, 2 two, 3 top-left, and 4..7 one each. Larger values scatter
		/// three to five random seeds. anomaly also shifts the random seed.
		/// </summary>
		public void Uzumaki(int[,] _mz, int _md , Rectangle _rct , int anomaly){
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_mz[0,0]+anomaly);
			int i ,j ;
			//まっさらmz

			for(i=0 ;i<_rct.Height ; i++){
				for(j=0 ;j<_rct.Width ; j++){
					// With anomaly set, cells whose draw has its low four bits at 0 are not
					// cleared and keep their old walls.
					if(anomaly==0 || (rd.myNext()&15) != 0 ){

						int gx = ( j + _rct.Left)*2+1 ;
						int gy = ( i +_rct.Top )*2+1 ;

						// -1 marks a cleared room cell. Numbering later overwrites every room
						// cell.
						_mz[gy,gx] = -1 ;
						_mz[gy-1,gx] = 0 ; 
						_mz[gy+1,gx] = 0 ;
						_mz[gy,gx-1] = 0 ; 
						_mz[gy,gx+1] = 0 ;
					}
				}
			}



			int[,] _rooms = new int [_rct.Height , _rct.Width  ];
			
			//作業中のroomは 1x になる
			
			switch(_md){
				case 0: _rooms[0,_rct.Width-1]=201;
					_rooms[_rct.Height-1,0]=301;
					_rooms[_rct.Height-1,_rct.Width-1]=401;
					_rooms[0,0]=101;
				break;
				case 1: _rooms[_rct.Height-1,0]=301;
					_rooms[_rct.Height-1,_rct.Width-1]=401;
					_rooms[0,0]=101;
					break;
					
				case 2: _rooms[_rct.Height-1,_rct.Width-1]=401;
					_rooms[0,0]=101;
					break;
				case 3: 
					_rooms[0,0]=101;
					break;
						
				case 4: _rooms[0,_rct.Width-1]=201;
					break;
					
				case 5: _rooms[_rct.Height-1,0]=301;
					
					break;
				case 6: _rooms[_rct.Height-1,_rct.Width-1]=401;
					break;
				case 7: _rooms[0,0]=101;
					break;
				default : 
					// seeds counts down before use, so n seeds get values (n-1)*100+1 down to 1.
					// Two seeds drawn on one spot leave only the later one.
					int seeds =3 + rd.myNext()%3 ;
					
					while(seeds != 0){
						seeds-- ;
						_rooms[rd.myNext()%_rct.Height , rd.myNext()%_rct.Width] = seeds*100+1;
					}
					break;
				
			}
			// Each round grows every cell at the current step. There are at most MAX_SZ rounds,
			// ending early once no entry of _rooms is 0.
			int step = 1 ;
			int empty ;
			int rest = MAX_SZ ;
			// One draw fixes the turning direction for the whole area.
			bool turnLeft = ((rd.myNext()&1)==1);
			while(rest!=0){
				rest-- ;
				if(turnLeft){
					roteto_L(_rooms , step );

				}else{
					roteto_R(_rooms , step );
				}
				step++ ;
				
				empty = 0 ;
				for(i=0 ;i<_rct.Height ; i++){
					for(j=0 ;j<_rct.Width ; j++){
						if(_rooms[i,j] == 0 ){
							empty++;
						}
					}
				}
				
				if(empty==0)break;
			}
			
			for(i=0 ;i<_rct.Height ; i++){
				for(j=0 ;j<_rct.Width ; j++){
					
					int gx = ( j + _rct.Left)*2+1 ;
					int gy = ( i +_rct.Top )*2+1 ;
					
					// Walls go on the area's edge and between cells whose values differ by more
					// than 1, so only consecutive steps of one seed stay joined. Where Judge is
					// false, the slot keeps what the clearing left.
					if(i ==0 || Judge(_rooms[i-1,j],_rooms[i,j],1) ){
						_mz[gy-1,gx] = 1 ;
					}
					
					if(i == _rct.Height-1 || Judge(_rooms[i+1,j],_rooms[i,j],1) ){
						_mz[gy+1,gx] = 1 ;
					}
					
					if(j ==0 || Judge(_rooms[i,j-1],_rooms[i,j],1) ){
						_mz[gy,gx-1] = 1 ;
					}
					
					if(j == _rct.Width-1 || Judge(_rooms[i,j+1],_rooms[i,j],1) ){
						_mz[gy,gx+1] = 1 ;
					}
				}
			}

		}


		/// <summary>
		/// Walls in roo random room cells on all four sides, and the same cell can be drawn more
		/// than once. make1st later opens a door in every fully walled cell.
		/// </summary>
		public void RandomOneRoom(int[,] st , int roo){
	
			int c, e, r;

			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);


			for (c = 0; c < roo; c++){
				e = rd.myNext() % MAX_X ;
				r = rd.myNext() % MAX_Y ;
				{
					st[r*2+1 + 1, e*2+1] = 1;
					st[r*2+1 - 1, e*2+1] = 1;
					st[r*2+1, e*2+1 + 1] = 1;
					st[r*2+1, e*2+1 - 1] = 1;
				}
			}
			
		
		}

		/// <summary>
		/// Copies the walls around each cell of rc into cpyst, then repeats that pattern over the
		/// whole grid starting from its origin. Grid cell (x,y) takes the walls of rc cell
		/// (x%Width, y%Height); for example, with width 5, column 7 copies column 2. Room cells and
		/// [0,0] are not touched.
		/// </summary>
		public void Tile(int[,] st ,Rectangle rc){
			int[,] cpyst =  new int[ rc.Height*2+1 , rc.Width*2+1];
			int i ;
			for(int y=0 ;y<rc.Height ;y++){
				for(i=0 ;i<rc.Width ;i++){
					cpyst[y*2+1 , i*2+1+1] = st[ (y+rc.Top)*2+1 , (i+rc.Left)*2+1 +1 ];
					cpyst[y*2+1 , i*2+1-1] = st[ (y+rc.Top)*2+1 , (i+rc.Left)*2+1 -1 ];
					cpyst[y*2+1+1, i*2+1] = st[ (y+rc.Top)*2+1+1 , (i+rc.Left)*2+1 ];
					cpyst[y*2+1-1, i*2+1] = st[ (y+rc.Top)*2+1-1 , (i+rc.Left)*2+1 ];
				}
			}
			// (2*MAX_Y+1)/2 is MAX_Y by integer division, and cols likewise gives MAX_X.
			int rows = st.GetLength(0)/2 ;
			int cols = st.GetLength(1)/2;
			for(int y=0 ;y<rows ;y++){
				for(i=0 ;i<cols ;i++){
					st[y*2+1 , i*2+1+1] = cpyst[y%rc.Height*2+1 , i%rc.Width*2+1 +1 ];
					st[y*2+1 , i*2+1-1] = cpyst[y%rc.Height*2+1 , i%rc.Width*2+1 -1 ];
					st[y*2+1+1, i*2+1] = cpyst[y%rc.Height*2+1+1 , i%rc.Width*2+1];
					st[y*2+1-1, i*2+1] = cpyst[y%rc.Height*2+1-1 , i%rc.Width*2+1 ];
				}
			}
			
		}



		//Point前提とした読み替え
		public void Ring(int[,] st,Rectangle rc){
			// Turns rc into nested square rings. work labels the outer border 1 and each layer
			// further in one higher, spreading through empty neighbours. Walls go between
			// different labels and on rc's edge, and every other slot in rc is opened, so each
			// ring is a closed loop. Example: 5x5 gives labels 1, 2 and a centre 3.
			int y , x ;
			int[,] work = new int[rc.Height,rc.Width];
			int ring = 0 ; 
			
			
			for(x=0 ;x<rc.Width ;x++){
				work[ 0 , x ] = ring+1 ;
				work[rc.Height-1 , x] = ring+1 ;
			}
			for(y=0 ;y<rc.Height ;y++){
				work[y , 0 ] = ring+1 ;
				work[y , rc.Width-1  ] = ring+1 ;
			}
			
			ring++ ;
			// Each pass labels the empty neighbours of the current ring. The loop ends when no 0
			// remains, which every rectangle reaches.
			while(true){
				int zeros = 0;
				for(y=0 ;y<rc.Height ;y++){
					for(x=0 ;x<rc.Width ;x++){
						if(work[y,x]==0 ){
							zeros++ ;
						}
					}
				}
				if(zeros==0)break;
				for(y=0 ;y<rc.Height ;y++){
					for(x=0 ;x<rc.Width ;x++){
						if(work[y,x]==ring){
							if(y!=0 && work[y-1,x]==0){
								work[y-1,x] = ring+1 ;
							}
							if(y!=rc.Height-1 && work[y+1,x]==0){
								work[y+1,x] = ring+1 ;
							}
							if(x!=0 && work[y,x-1]==0){
								work[y,x-1] = ring+1 ;
							}
							if(x!=rc.Width-1 && work[y,x+1]==0){
								work[y,x+1] = ring+1 ;
							}
						}
					}
				}
				ring++ ;
			}
			
			for(y = 0 ;y<rc.Height ;y++){
				for(x= 0 ;x<rc.Width ;x++){
					int ax = (x+rc.Left)*2+1 ;
					int ay = (y+rc.Top)*2+1 ;
					
					
					if(y==0 || Judge(work[y-1,x] , work[y,x] , 0 )  ){
						st[ay-1,ax] = 1 ;
					}else {
						st[ay-1,ax] = 0;
					}
					
					if(y==rc.Height-1 || Judge(work[y+1,x] , work[y,x] ,0  )  ){
						st[ay+1,ax] = 1 ;
					}else{
						st[ay+1,ax] = 0;
					}
					
					if(x==0|| Judge(work[y,x-1] , work[y,x] ,0    )   ){
						st[ay,ax-1] = 1 ;
					}else{
						st[ay,ax-1] = 0;
					}
					if(x==rc.Width-1 ||  Judge(work[y,x+1] , work[y,x]  ,0 )  ){
						st[ay,ax+1] = 1 ;
					}else {
						st[ay,ax+1] = 0;
					}
					
				}
			}
			
			
		}
		
		
		//rcの領域に部屋を加える

		public void makeRooms(int[,] st,Rectangle rc){
			// Empties rc, walls its border, then places up to three 3x2 or 2x3 rooms, each with a
			// straight corridor to rc's top or left edge. The corridor's end is opened in the
			// border, and a door goes where the corridor meets the room. Placing gives up after
			// ten failed tries in total.
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);


			int[,] rooms =  new int[ rc.Height , rc.Width ];

			int i, j, c,rest,nx,ny,right,down,gx,gy ;

			// Opens every slot touching a cell of rc, the border included, before the border is
			// walled again below.
			for(  i = 0; i < rc.Height; i ++){
				for(   j = 0; j < rc.Width; j ++){
					int x = (j+rc.Left)*2 + 1;
					int y = (i+rc.Top)*2 + 1;
					st[y+1, x]= 0  ;
					st[y-1, x]= 0  ;
					st[y, x+1]= 0  ;
					st[y, x-1]= 0  ;
				}
			}

			for(   i = 0; i < rc.Width; i ++){
				int x =( rc.Left+i)*2+1 ;
				int y =(  rc.Top)*2+1 ;
				st[ y-1 , x]=1 ;
				y =( rc.Top+(rc.Height-1) )*2+1 ;
				st[ y+1 , x]=1 ;
			}
			for(   i = 0; i <rc.Height; i ++){
				int x =(  rc.Left)*2+1 ;
				int y =( rc.Top+i)*2+1 ;
				st[ y, x-1]=1 ;
				x =( rc.Left+(rc.Width-1) )*2+1 ;
				st[ y, x+1]=1 ;
			}


			List<Point> doors = new List<Point>();
			int miss = 0 ;
			for(   rest = 3; rest > 0;   ){
				if(miss >= 10)break;
				
				// nx runs over 0..Width-4 and ny over 0..Height-4, so a room three cells long
				// still fits inside rc.
				nx = rd.myNext() % (rc.Width-3);
				ny = rd.myNext() % (rc.Height-3);
				
				// When nx>ny the room is 3 across and 2 down, with a corridor going up from column
				// nx+1. Otherwise it is 2 across and 3 down, with a corridor going left from row
				// ny+1.
				if(nx > ny) {
					right = 3;
					down = 2;
				} else  {
					right = 2;
					down = 3;
				}
				
				bool flg = false;
				for(  i = 0; i < down; i ++){
					for(   j = 0; j < right; j ++){
						if(rooms[ny + i, nx + j] != 0){
							flg = true;
							miss++;
							break;
						}
					}
					if(flg == true)break;
				}

				// A room also fails if any cell on its corridor path is taken. Each failure adds
				// to miss.
				if( flg == false ) {
					flg = false;
					if(nx > ny) {
						for(  j = ny - 1; j != -1; j --){
							if(rooms[j, nx + 1] != 0){
								flg = true;
								miss++;
								break;
							}
						}
					}else  {
						for(   c = nx - 1; c != -1; c --){
							if(rooms[ny + 1, c] != 0){
								flg = true;
								miss++;
								break;
							}
						}
					}
				}

				if( flg == false ) {
					for(  i = 0; i < down; i ++){
						for(   j = 0; j < right; j ++){
							// Room cells get 10+rest and corridor cells 90+rest. With Judge's
							// tolerance of 5, rooms are walled off from corridors and from empty
							// cells, but two rooms that touch share no wall, and neither do two
							// corridors.
							rooms[ny + i, nx + j] = 10+rest;
						}
					}
					if(nx > ny) {
						for(  j = ny - 1; j != -1; j --){
							rooms[j, nx + 1] = 90+rest;
						}
					}else  {
						for(   c = nx - 1; c != -1; c --){
							rooms[ny + 1, c] = 90+rest;
						}
					}
					// Redraws walls over all of rc after each room, only adding walls. Doors are
					// held in doors and written at the end, so these redraws cannot turn them back
					// into walls.
					for(   i = 0; i < rc.Height; i ++){
						for(   j = 0; j < rc.Width; j ++){
							gx = (j+rc.Left) * 2 +1;
							gy = (i+rc.Top) * 2 +1;
							int room = rooms[i , j];
							if(i > 0 && Judge(room, rooms[i-1, j])){
								st[gy-1, gx]= 1  ;
							}
							if(i < rc.Height-1 && Judge(room, rooms[i+1, j])){
								st[gy+1, gx]= 1  ;
							}
							if(j > 0 && Judge(room, rooms[i, j-1])){
								st[gy, gx-1]= 1  ;
							}
							if(j < rc.Width-1 && Judge(room, rooms[i, j+1])){
								st[gy, gx+1]= 1  ;
							}
						}
					}

					// Opens the corridor's outer end in rc's border. The door is recorded on the
					// room's side: above the room's middle column, or left of its middle row.
					if(nx > ny) {
						gx = ( nx+rc.Left +1) * 2+ 1 ;
						gy = rc.Top * 2+1 ;
						st[gy-1, gx]= 0  ;

						gy = (ny+rc.Top) * 2+1 ;
						doors.Add(new Point(gx,gy-1));
					} else  {
						gx = (rc.Left)*2 +1;
						gy = (ny+rc.Top+1)*2+1 ;
						st[gy , gx-1]= 0  ;
						
						gx = (nx+rc.Left)*2 +1;
						doors.Add(new Point(gx-1,gy));
					}

					if(--rest == 0){
						break;
					}
				}
			}

			foreach(var door in doors ){
				st[door.Y,door.X]=2;
			}	
			
		}

		/// <summary>
		/// Replaces the walls inside rc with a maze grown from rc's border. rooms uses st's layout
		/// local to rc: even-even entries are posts and the odd entries between posts are wall
		/// slots.
		/// </summary>
		public void makeMaze(int[,] st,Rectangle rc){
			
			int i, j ;
			int[,] rooms = new int [rc.Height * 2 + 2 , rc.Width * 2 + 2 ];

			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);


			// Marks the border posts as placed. The bottom-right corner post is left unplaced and
			// gets joined by growing.
			for(i = 0;i < rc.Width ;i ++){
				rooms[0,i*2] = 1;
				rooms[rc.Height*2,i*2] = 1;
			}
			for(i = 0;i < rc.Height ;i ++){
				rooms[i*2, 0] = 1 ;

				rooms[i*2, rc.Width*2] = 1 ;
				
			} 
			
			// Each round lists every move from a placed post to an unplaced post two entries away,
			// picks one, and sets the slot and the post. Each post is placed once through one new
			// wall, so no wall chain closes a loop and no cell of rc is cut off. Tuples are (slot
			// x, slot y, post x, post y).
			for( ; ; ){
				List<Tuple<int,int,int,int>> cands = new List<Tuple<int, int, int, int>>();
				for(j = 0 ;j < rc.Height+1 ;j ++){
					for(i = 0 ;i < rc.Width+1 ;i ++){
						if(rooms[j*2, i*2] == 1){
							if(i != 0 &&  rooms[j*2, i*2-2] == 0 ){
								cands.Add(new Tuple<int, int, int, int>(i*2-1, j*2, i*2-2, j*2));
							}
							if(i != rc.Width &&  rooms[j*2, i*2+2] == 0 ){
								cands.Add(new Tuple<int, int, int, int>(i*2+1, j*2, i*2+2, j*2));
							}
							if(j != 0 && rooms[j*2-2, i*2] == 0  ){
								cands.Add(new Tuple<int, int, int, int>(i*2, j*2-1, i*2, j*2-2));
							}
							if(j != rc.Height && rooms[j*2+2, i*2] == 0  ){
								cands.Add(new Tuple<int, int, int, int>(i*2, j*2+1, i*2, j*2+2));
							}	
						}
					}
				}
				if(cands.Count == 0){
					break ;
				}
				int where = rd.myNext() % cands.Count ;
				rooms[cands[where].Item2, cands[where].Item1 ] = 1 ;
				rooms[cands[where].Item4, cands[where].Item3 ] = 1 ;
			}



			// Sets every border wall slot. Growing leaves most of them empty, because the posts on
			// both sides start placed.
			for(i = 0;i < rc.Width ;i ++){
				rooms[0, i*2+1] = 1;
				rooms[(rc.Height-1)*2+1+1, i*2+1] = 1;
			} 
			
			for(i = 0;i < rc.Height ;i ++){
				rooms[i*2+1, 0] = 1 ;
				rooms[i*2+1, (rc.Width-1)*2+1+1] = 1 ;
				
			} 
			
			

			// Copies only the four wall slots around each cell into st. Room cells and post
			// entries of st stay as they were.
			for(j  = 0; j < rc.Height; j ++){
				for(i = 0; i < rc.Width; i ++){
					st[(rc.Top +j) * 2 + 1, (rc.Left + i) * 2 + 1+ 1] = rooms[j*2+1, i*2+1+1] ;
					st[(rc.Top +j) * 2 + 1, (rc.Left + i) * 2 + 1- 1] = rooms[j*2+1, i*2+1-1] ;
					st[(rc.Top +j) * 2 + 1+1, (rc.Left + i) * 2 + 1] = rooms[j*2+1+1, i*2+1] ;
					st[(rc.Top +j) * 2 + 1-1, (rc.Left + i) * 2 + 1] = rooms[j*2+1-1, i*2+1] ;
				}
			}



			
		}

		// sikitsume 配置
		public void Shikitsume(int[,] st ){
			// Covers the whole grid with 2x2 blocks numbered from 1. When a draw's low bit is 0,
			// one cell of the block is relabelled block+50, which cuts it off from the rest of its
			// block. Every wall between different labels then becomes a wall or a door by one
			// random bit.
			int i,j,k,l,block ;
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);
			
			int[,] blocks = new int[MAX_Y , MAX_X] ;
			block = 0 ;
			for(j=0 ;j < MAX_Y ;j +=2 ){
				for(i=0 ;i <MAX_X ;i +=2 ){
					block++;
					blocks[j,i] = block ;
					blocks[j,i+1] = block ;
					blocks[j+1,i] = block ;
					blocks[j+1,i+1] = block ;
					if((rd.myNext()&1) != 1){
						int axx = rd.myNext()&1 ;
						int ayy = rd.myNext()&1 ;
						blocks[j+ayy,i+axx]=block+50 ;
					}
				}
			}
			
			
			for(j  = 0; j < MAX_Y; j ++){
				for(i = 0; i < MAX_X; i ++){
					k = i*2+1 ;
					l = j*2+1 ;
					block =blocks[j,i] ;
					
					// Each shared wall is visited from both sides, and the later draw overwrites
					// the earlier one.
					if( j != 0 && Judge(block , blocks[j-1,i] , 0) ) {
						st[(l-1), k] = (rd.myNext()&1) == 1 ? 1 : 2;
					}
					
					if( j != MAX_Y-1 && Judge(block , blocks[j+1,i] ,0 ) ) {
						st[(l+1), k] =(rd.myNext()&1) == 1 ? 1 : 2;
					}
					
					if( i != 0 && Judge(block , blocks[j,i-1] ,0  ) ) {
						st[l, (k-1)] = (rd.myNext()&1) == 1 ? 1 : 2;
					}
					
					if( i != MAX_X-1 && Judge(block , blocks[j,i+1] ,0 )  ) {
						st[l, (k+1)] = (rd.myNext()&1) == 1 ? 1 : 2;
					}
				}
			}
		}
		//排他処理(数値) (部屋数ボス情報)
		public void Numbering(int[,] stg , int mode) {
			// Clears room cells to 0; unless mode is 99, it then labels each connected group in
			// turn, starting from the first empty cell in row-major order. Mode 0 passes only
			// through open slots (0). Other modes also pass through doors, so only walls (1)
			// divide groups. Mode 2 then renumbers each group from its farthest cell.
			int i,j ;
			for(i=0 ; i<MAX_Y ;i++){
				for(j= 0 ;j<MAX_X  ;j ++){
					stg[i*2+1,j*2+1]=0;
				}
			}
			
			if(mode == 99)return ;
			
			int ny , pa;
			int grpCount = 0 ;
			bool flag;
			List<int> lastVals = new List<int>();
			for(  ; ;  ){
				flag = true;  
				// Example: the third group found (grpCount 2) starts at 801, its neighbours get
				// 802, and so on.
				pa = grpCount * MAX_SZ + 1;
				for(  j = 0; j < MAX_Y; j ++){
					for(   i = 0; i < MAX_X; i ++){
						if(stg[j*2+1, i*2+1]==0){
							stg[j*2+1, i*2+1] = pa;
							flag = false;
							goto EXITFOR;
						}
					}
				}
				EXITFOR:
				if(flag == true){
					break;
				}
				
				for(  ; ;  ){
					ny = 0;
					for(   j = 0; j < MAX_Y; j ++){
						for(    i = 0; i < MAX_X; i ++){
							// Only cells equal to pa spread, so cells labelled pa+1 in this pass
							// wait for the next one, and labels stay true step counts.
							if(stg[j*2+1, i*2+1] == pa) {
								if(mode==0){
									if(j != 0 && stg[(j-1)*2+1, i*2+1] == 0 && stg[j*2+1-1, i*2+1] == 0) {
										stg[(j-1)*2+1, i*2+1] = pa + 1;
										ny ++ ;
									}
									if(j != MAX_Y-1 && stg[(j+1)*2+1, i*2+1] == 0 && stg[j*2+1+1, i*2+1] == 0 )   {
										stg[(j+1)*2+1, i*2+1] = pa + 1;
										ny ++ ;
									}
									if(i != 0 && stg[(j)*2+1, (i-1)*2+1] == 0 && stg[j*2+1, i*2+1-1 ] == 0)   {
										stg[j*2+1, (i-1)*2+1] = pa + 1;
										ny++ ;
									}
									if(i != MAX_X-1 && stg[j*2+1, (i+1)*2+1] == 0 && stg[j*2+1, i*2+1+1] == 0 ) {
										stg[j*2+1, (i+1)*2+1] = pa + 1;
										ny++ ;
									}
								}else{
									if(j != 0 && stg[(j-1)*2+1, i*2+1] == 0 && stg[j*2+1-1, i*2+1] != 1) {
										stg[(j-1)*2+1, i*2+1] = pa + 1;
										ny ++ ;
									}
									if(j != MAX_Y-1 && stg[(j+1)*2+1, i*2+1] == 0 && stg[j*2+1+1, i*2+1] != 1 )   {
										stg[(j+1)*2+1, i*2+1] = pa + 1;
										ny ++ ;
									}
									if(i != 0 && stg[(j)*2+1, (i-1)*2+1] == 0 && stg[j*2+1, i*2+1-1 ] != 1)   {
										stg[j*2+1, (i-1)*2+1] = pa + 1;
										ny++ ;
									}
									if(i != MAX_X-1 && stg[j*2+1, (i+1)*2+1] == 0 && stg[j*2+1, i*2+1+1] != 1 ) {
										stg[j*2+1, (i+1)*2+1] = pa + 1;
										ny++ ;
									}
								}
							}
						}
					}
					if(ny == 0)break;
					pa ++;
				}
				// pa is the group's highest label here, since the loop breaks before pa++ once
				// nothing new was reached.
				lastVals.Add(pa);
				grpCount ++;
			}

			if(mode != 2)return;

			// For each group in order, buf takes the first row-major cell holding that group's
			// highest label. Renumbering from these points keeps the group numbers in the same
			// order and makes each label count steps from that far cell.
			List<Point> buf = new List<Point>();
			foreach(int g in lastVals){
				for(int k=0 ;k<MAX_Y ;k++){
					for(int l=0 ;l<MAX_X ;l++){
						if(stg[k*2+1,l*2+1]==g){
							buf.Add(new Point(l,k));
							goto NEXTGROUP;
						}
					}
				}
				NEXTGROUP:
					;
			}


			for(i=0 ; i<MAX_Y ;i++){
				for(j= 0 ;j<MAX_X  ;j ++){
					stg[i*2+1,j*2+1]=0;
				}
			}

		
			// Each buf point lies in a different group, so it is still 0 here, and its flood stays
			// inside its own group.
			grpCount = 0 ;
			foreach(Point k in buf){
				stg[k.Y*2+1,k.X*2+1] = pa = grpCount * MAX_SZ + 1;
				for(  ; ;  ){
					ny = 0;
					for(   j = 0; j < MAX_Y; j ++){
						for(    i = 0; i < MAX_X; i ++){
							if(stg[j*2+1, i*2+1] == pa) {
								
								if(j != 0 && stg[(j-1)*2+1, i*2+1] == 0 && stg[j*2+1-1, i*2+1] != 1) {
									stg[(j-1)*2+1, i*2+1] = pa + 1;
									ny ++ ;
								}
								if(j != MAX_Y-1 && stg[(j+1)*2+1, i*2+1] == 0 && stg[j*2+1+1, i*2+1] != 1 )   {
									stg[(j+1)*2+1, i*2+1] = pa + 1;
									ny ++ ;
								}
								if(i != 0 && stg[(j)*2+1, (i-1)*2+1] == 0 && stg[j*2+1, i*2+1-1 ] != 1)   {
									stg[j*2+1, (i-1)*2+1] = pa + 1;
									ny++ ;
								}
								if(i != MAX_X-1 && stg[j*2+1, (i+1)*2+1] == 0 && stg[j*2+1, i*2+1+1] != 1 ) {
									stg[j*2+1, (i+1)*2+1] = pa + 1;
									ny++ ;
								}
								
							}
						}
					}
					if(ny == 0)break;
					pa ++;
				}
				
				grpCount ++;
			}
		}

		/// <summary>
		/// Picks the boss room from the level: the low 4 bits choose one of 16 5x5 blocks, the next
		/// bits pick the cell inside it. Example: lv=21 gives idx=5, ofs=1, so x=2*5+1=11 and
		/// y=2*5+0=10.
		/// </summary>
		public Point BossPoint(int _lv){
			int[] bx = {0,3,1,3,1,2,0,2,1,3,2,1,0,3,0,2} ;//x
			int[] by = {0,2,3,3,0,2,1,0,2,1,3,1,3,0,2,1} ;//y
			int y ;
			int idx = _lv&15;
			// ofs%5 and ofs/5%5 repeat every 25 steps of ofs, so levels 400 apart share a boss
			// cell: 0 and 400 both give (0,0). The table entries run 0..3, so x and y stay within
			// 0..19.
			int ofs= _lv>>4 ;
			int x = bx[idx]*5+ofs%5 ;
			y= by[idx]*5+ofs/5%5 ;
			return new Point(x,y);
			

		}


		//ゲートキーパー
		public void MakeGateKeeper(int[,] _st, Point bp ){
			// Walls in the boss room with one door and leads a walled corridor three cells long
			// out from it, with doors between the cells. dirs 0..3 mean down, up, right and left.
			// Down needs bp.Y < MAX_Y-4 and up needs bp.Y > 4, and with MAX_Y 20 every row meets
			// one of these, so dirs is never empty.
			List<int> dirs = new List<int> ();
			if(bp.Y < MAX_Y-4 )dirs.Add(0);
			if(bp.Y > 4 )dirs.Add(1);
			if(bp.X < MAX_X-4 )dirs.Add(2);
			if(bp.X > 4 )dirs.Add(3);
			int brdY = bp.Y*2+1 ;
			int brdX = bp.X*2+1 ;
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_st[0,0]);
			int dir =dirs[rd.myNext()%dirs.Count()] ;
			int dx ,dy ;
			dx= dy = 0 ;
			switch(dir){
			case 0:
				dx= 0 ; 
				dy= 1 ;
				break;
				
			case 1:
				dx= 0 ; 
				dy= -1 ;
				break;	
				
			case 2:
				dx= 1 ; 
				dy= 0 ;
				break;
				
			case 3:
				dx= -1 ; 
				dy= 0 ;
				break;
				
			}
			_st[brdY-1,brdX] =1 ;
			_st[brdY+1,brdX] =1 ;
			_st[brdY,brdX+1] =1 ;
			_st[brdY,brdX-1] =1 ;
			_st[brdY+dy,brdX+dx] =2 ;
			
			// Steps two entries to the next corridor cell and walls its two sides across the
			// direction of travel.
			brdY += dy*2 ;
			brdX += dx*2  ;
			
			if( dx == 0){
				_st[brdY,brdX+1] =1 ;
				_st[brdY,brdX-1] =1 ;
			}else{
				_st[brdY+1,brdX] =1 ;
				_st[brdY-1,brdX] =1 ;
			}
			
			_st[brdY+dy,brdX+dx] =2 ;
			
			brdY += dy*2 ;
			brdX += dx*2  ;
			
			if( dx == 0){
				_st[brdY,brdX+1] =1 ;
				_st[brdY,brdX-1] =1 ;
			}else{
				_st[brdY+1,brdX] =1 ;
				_st[brdY-1,brdX] =1 ;
			}
			
			
			
			
			_st[brdY+dy,brdX+dx] =2 ;
			
			brdY += dy*2 ;
			brdX += dx*2  ;
			
			
			if( dx == 0){
				_st[brdY,brdX+1] =1 ;
				_st[brdY,brdX-1] =1 ;
			}else{
				_st[brdY+1,brdX] =1 ;
				_st[brdY-1,brdX] =1 ;
			}
		}


		/// <summary>
		/// Builds the floor for _lv. _lv%13 picks the base: 3 gives a tiled spiral, 8 a grown maze,
		/// 10 mode4, and any other value mode1 plus a makeRooms block. Then come randomly walled
		/// cells, extra spirals and rings by level, the boss area for levels ending in 5 or 6, boss
		/// walls, door opening and DeleteDoor, in that order.
		/// </summary>
		public int[,] make1st(int _lv){
			int i, j,c,e,m,r,k;
			
			int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
			
			// Every helper below seeds from st[0,0], so it must hold _lv before they run. mode1
			// and mode4 return new grids that set it again.
			st[0, 0] = _lv;
			
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_lv);
			
			Point bp = BossPoint(_lv);
			Point ppbp = BossPoint(_lv-1);//BOSSの場所

			int pattern = _lv % 13 ;
			switch(pattern){
					case 3 : 
						k = rd.myNext()%3 ;
						int md = rd.myNext()%10 ;
						Uzumaki(st,md,new Rectangle(3+k,3+k,4+k,4+k),1 ) ;
						// The tile square is one cell larger than the spiral, so each tile carries
						// an extra row and column whose other slots are still 0.
						Tile(st,new Rectangle(3+k,3+k,5+k,5+k) );
						
						RandomOneRoom(st , MAX_X+MAX_Y);
						break; 
					case 8 : 
						k = rd.myNext()%5 ;
						
						// k runs 0..4. The maze covers the grid inset by k on each side, and when
						// k>0 the outer band keeps Shikitsume's blocks.
						if(k!=0)Shikitsume(st);

						makeMaze(st, new Rectangle(k, k , MAX_X-k-k , MAX_Y-k-k));
					
						if(_lv>=15){
							RandomOneRoom(st , MAX_X+MAX_Y);
						}else{
							RandomOneRoom(st ,5+_lv);
						}
						break;
					case 10:
					st = mode4(_lv);
					break ;
							
				default :

					st = mode1(_lv) ;

					// c and e run 7..11 and set the room block's size; m and r are drawn so the
					// block fits inside the grid.
					c = 7+rd.myNext()%5 ;
					e = 7+rd.myNext()%5 ;
					m = rd.myNext()%(MAX_X-c) ;
					r = rd.myNext()%(MAX_X-e) ;
					makeRooms(st, new Rectangle(m, r , c , e));
					
					if(_lv>=15){
						RandomOneRoom(st , MAX_X+MAX_Y);
					}else{
						RandomOneRoom(st ,_lv+1);
					}
				break ;
				}

				// From level 50 on, each extra shape is added when a draw's low bit is 1, and
				// later shapes overwrite earlier ones where they overlap. Example: c=11 gives
				// 121>100, so a 6x6 maze fills the lower-right part of the spiral; c=10 gives
				// exactly 100 and no maze.
				if(_lv>=50 && (rd.myNext()&1)==1){
					c= 7+rd.myNext()%5 ;
					m = rd.myNext()%(MAX_X-c) ;
					r = rd.myNext()%(MAX_X-c) ;
					
					Uzumaki(st,rd.myNext()%8,new Rectangle(m, r,c,c),0);
					if(c*c>100){
						makeMaze(st, new Rectangle(m+5, r+5,c-5,c-5));
					}
				}
				
				if(_lv>=100 && (rd.myNext()&1)==1){
					c= 3+rd.myNext()%3 ;
					m = rd.myNext()%(MAX_X-c) ;
					r = rd.myNext()%(MAX_X-c) ;
					
					Uzumaki(st,rd.myNext()%8,new Rectangle(m, r,c,c),1);
				}
				if(_lv>=200 && (rd.myNext()&1)==1){
					c=3+rd.myNext()%2*2  ;
					m = rd.myNext()%(MAX_X-c) ;
					r = rd.myNext()%(MAX_X-c) ;

					Ring(st, new Rectangle(m,r,c,c));
				}
				if(_lv>=400 && (rd.myNext()&1)==1){
					c= 3; 
					m = rd.myNext()%(MAX_X-c) ;
					r = rd.myNext()%(MAX_X-c) ;
					
					Uzumaki(st,rd.myNext()%8,new Rectangle(m, r,c,c),1);
				}
				if(_lv>=500 && (rd.myNext()&1)==1){
					c= 3; 
					m = rd.myNext()%(MAX_X-c) ;
					r = rd.myNext()%(MAX_X-c) ;
					
					Ring(st, new Rectangle(m,r,c,c));
				}
				
				// Levels ending in 5 or 6 get a 5x5 spiral centred on the boss, grown from one
				// top-left seed. When the boss is within two cells of an edge, they get a
				// gatekeeper corridor instead.
				if(_lv % 10 == 5 || _lv % 10 == 6){
					if(bp.X >=2 && bp.Y >=2 && bp.X < MAX_X-2 && bp.Y < MAX_Y-2 ){
						Uzumaki(st,3, new Rectangle(bp.X-2,bp.Y-2,5,5),0);
					}else{
						MakeGateKeeper(st, bp);
					}
				}


				// Walls all four sides of the boss cell. The loop below then gives it a door,
				// either directly or through a neighbour that was also fully walled.
				st[bp.Y*2+1+1,bp.X*2+1] = 1 ;
				st[bp.Y*2+1-1,bp.X*2+1] = 1 ;
				st[bp.Y*2+1,bp.X*2+1+1] = 1 ;
				st[bp.Y*2+1,bp.X*2+1-1] = 1 ;


				
				for(r=0 ;r<MAX_Y ; r++){
					
					 c = r*2+1 ;
					for(j=0 ;j<MAX_X ; j++){
						m = j*2+1 ;
						// ANDs the low bits of the four slots, which is true only when all four
						// are 1. One side picked by two random bits then becomes a door. Cells
						// earlier in the scan may already have opened a shared side.
						if((st[c,m+1] & st[c,m-1] & st[c+1 , m] & st[c-1,m] &1)==1){
							switch(rd.myNext()&3){
							case 0: st[c,m+1] =2 ;break;
							case 1: st[c,m-1] =2 ;break;
							case 2: st[c+1,m] =2 ;break;
							case 3: st[c-1,m] =2 ;break;
							}
						}
					}
				}
				
				//外周の壁
				for(i=0 ; i<MAX_X ;i ++){
					
					// The outer walls touch only odd entries, so [0,0] keeps the level.
					st[00 , i*2+1]=1 ;
					st[ MAX_Y*2 , i*2+1 ] =1 ;
				}
				for(j=0 ;j<MAX_Y ;j ++){
					
					st[j*2+1 , 00  ] = 1;
					st[ j*2+1 , MAX_X*2 ]=1 ;
					
				}


				// Needs the outer walls in place first. DeleteDoor reads two entries above or to
				// the left of each door, and that stays inside the grid only because border slots
				// are 1, never 2.
				DeleteDoor(st);




			return st;
		}
		
		
		
		


		/// <summary>
		/// Keeps one door per pair of groups, where groups join only through open slots (Numbering
		/// mode 0). Cells are scanned row-major, checking the upper slot before the left. The first
		/// door found for a pair stays and later ones become walls. A door between two cells of the
		/// same group counts as the pair (g,g). Room cells are left holding the labels.
		/// </summary>
		public void DeleteDoor(int[,] stg ){
			int i, j;

			Numbering(stg,0);
			Dictionary<Point ,int> pairs = new Dictionary<Point , int>();

			for(j=0 ;j<MAX_Y ;j++){
				for(i=0 ;i<MAX_X ;i++){
					int hi,lo ;
					if(stg[j*2+1-1 , i*2+1]==2){
						lo = Math.Min(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1-2,i*2+1]/MAX_SZ );
						hi = Math.Max(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1-2,i*2+1]/MAX_SZ );
						if(!pairs.ContainsKey(new Point(lo,hi))) {
							pairs.Add(new Point(lo,hi),0);
						}else{
							stg[j*2+1-1,i*2+1]=1;
						}
					}

					if(stg[j*2+1,i*2+1-1]==2){
						lo = Math.Min(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1,i*2+1-2]/MAX_SZ );
						hi = Math.Max(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1,i*2+1-2]/MAX_SZ );
						if(!pairs.ContainsKey(new Point(lo,hi))) {
							pairs.Add(new Point(lo,hi),0);
						}else{
							stg[j*2+1,i*2+1-1]=1;
						}
					}

				}
			}
		}


		/// <summary>
		/// Paints numbered rectangles into rooms, then walls every border between different
		/// numbers. A border slot becomes a door when three random bits match a set value. The
		/// first RM/2 tries keep only rectangles over empty cells, and the rest paint over what is
		/// there. Three to five long lines labelled RM are drawn after them.
		/// </summary>
		public int[,] mode1(int _lv){

			int c, w, h, r, s, px, py, hit;
			int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
			int[,] rooms = new int[MAX_Y , MAX_X ];
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_lv);
			
			st[0,0] = _lv;
			
			int retry = 0 ;
			for (r = 0; r < RM/2; r ++){
				//RMの半分
				w = 1 + rd.myNext() % RS; //x
				h = 1 + rd.myNext() % RS; //y
				px = rd.myNext() % (1 + MAX_X - w);
				py = rd.myNext() % (1 + MAX_Y - h);
				hit = 0;
				for (s = 0; s < h; s ++){
					for (c = 0; c < w; c ++){
						if (rooms[s + py, c + px] != 0){
							hit ++;
							goto EXITFOR;
						}
					}
				}
			EXITFOR:
				if(hit != 0){
					// continue still runs r++, so a rejected rectangle uses up one of the RM/2
					// tries.
					retry ++;
					if (retry < 200){
						continue;
					}
					retry = 0;
				}
				for (s = 0; s < h; s ++){
					for (c = 0; c < w; c ++){
						rooms[s + py, c + px] = r + 1;
					}
				}
			}
			
			
			for ( ; r < RM; r ++){
				w = 1 + rd.myNext() % (RS - 1);
				h = 1 + rd.myNext() % (RS - 1);
				px = rd.myNext() % ( 1 + MAX_X - w );
				py = rd.myNext() % (  1 + MAX_Y - h );

				for (s = 0; s < h; s ++){
					for (c = 0; c < w; c ++){
						rooms[s + py, c + px] = r + 1;
					}
				}
			}
			
			// Line lengths w and h come out at 10..16 after the modulo. Odd passes draw a vertical
			// line one cell wide and even passes a horizontal one, at offset 0, lines or 2*lines.
			// Example: lines=4 puts a horizontal line on row 0, 4 or 8.
			int lines = 3 + rd.myNext() % 3;
			
			//ボス部屋の生成
			for (r = 0; r < lines; r ++){
				w = MAX_X / 2 * 3 + rd.myNext() % RS;
				h = MAX_Y / 2 * 3 + rd.myNext() % RS;
				w %= MAX_X;
				h %= MAX_Y;
				
				px = rd.myNext() % (1 + MAX_X - w);
				py = rd.myNext() % (1 + MAX_Y - h);
				
				if ((r&1)==1){
					w=1;
					px=rd.myNext()%3*lines;
					px%=MAX_X ;
				}else{
					h=1;
					py=rd.myNext()%3*lines;
					py%=MAX_Y ;
				}
				for (s = 0; s < h; s ++){
					for (c = 0; c < w; c ++){
						rooms[s + py, c + px] = RM;
					}
				}
			}
			
			// Each inner border is drawn from both of its cells, and the later draw wins. Outer
			// edges are always walls.
			for (c = 0; c < MAX_Y; c++){
				for (r = 0; r < MAX_X; r++){
					
					if (r != 0 ) {
						if(rooms[c, r] != rooms[c, r - 1]){
							st[c * 2 + 1, r * 2+1-1] = (rd.myNext()&7) == 1 ? 2:1 ;
						}
					} else {
						st[c * 2 + 1, 0] = 1 ;
					}
					if(r != MAX_X-1){
						if(rooms[c,r]!=rooms[c ,r+1]){
							st[c*2+1 , r*2+1+1] = (rd.myNext()&7)  == 2 ? 2:1 ;
						}
					}else{
						st[c*2+1 , (r+1)*2] = 1 ;
					}
					if (c != 0 ) {
						if(rooms[c , r]!=rooms[c -1 ,r]){
							st[c *2, r *2 +1] = (rd.myNext()&7)  == 3 ? 2:1 ;
						}
					}else
						st[c *2, r *2 +1] = 1 ;
					if(c != MAX_Y-1){
						if(rooms[c,r]!=rooms[c+1,r]){
							st[c*2+1+1,r*2+1] = (rd.myNext()&7)  == 4 ? 2:1 ;
						}
					}else
						st[c*2+1+1,r*2+1] = 1 ;
				}
			}
			
			
			return st ;
		}
		
		/// <summary>
		/// Digs a maze outward from cell (0,0) with mode2_find, around three square areas reserved
		/// beforehand, then carves each area into a clockwise inward spiral. conns holds each
		/// cell's walls as bits: 1 up, 2 down, 4 left, 8 right. Opening a wall clears the matching
		/// bit in both cells.
		/// </summary>
		public int[,] mode2(int _sd) {
			
			//穴掘り法
			int[,] rooms = new int[MAX_Y, MAX_X];
			int[,] conns = new int[MAX_Y, MAX_X];
			int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
			
			
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_sd);
			
			
			st[0,0] = _sd;
			
			int h1, h2, c, e, areaval, w, r;
			for (e = 0; e < MAX_Y; e ++){
				for (c = 0; c < MAX_X; c ++){
					// 15 sets all four bits, so every cell starts fully walled.
					conns[e, c] = 15;
				}
			}
			
			List<Tuple<int,int,int> > areas = new List<Tuple<int, int, int>>();

			
			// Areas have sides of 3..5 and may not overlap each other or the start cell. They are
			// labelled -1, -2 and -3, and digging never enters them, since it takes only cells
			// equal to 0.
			areaval = 3;
			rooms[0, 0] = 1;
			c = 0;
			while (c < areaval){
				w = rd.myNext() % 3 + 3;
				e = rd.myNext() % (MAX_X - w);
				h1 = rd.myNext() % (MAX_Y - w);
				bool hit = false ;
				
				for (r = h1; r < h1 + w; r ++){
					for (h2 = e; h2 < e + w; h2 ++){
						if (rooms[r, h2] != 0){
							hit=true ;
							break;
						}
					}
					if(hit)break ;
				}
				if(!hit){
					areas.Add(new Tuple<int ,int ,int>(w ,e ,h1));
					c++ ;
					for (r = h1; r < h1 + w; r ++){
						for (h2 = e; h2 < e + w; h2 ++){
							rooms[r, h2] = c * -1;
						}
					}
				}
			}
			
			
			
			while (mode2_find(rooms, conns , rd) != 0);
			
			// The walk starts at a corner picked by dir: 0 top-left heading right, 1 top-right
			// heading down, 2 bottom-right heading left, 3 bottom-left heading up. It follows the
			// area's edge and turns inward when the next cell is outside the area or already
			// walked, opening a wall at each step. The area's outer walls stay closed here.
			foreach(var area in areas ){
				w = area.Item1;
				e = area.Item2 ;
				h1 = area.Item3 ;
				areaval = rooms[ h1, e];
				int dir;
				bool go = true ;
				int no = 1 ;
				
				dir = rd.myNext() & 3;
				switch(dir){
				case 1 :
					e += w - 1 ;
					break;
				case 2 :
					e += w - 1 ;
					h1 += w - 1 ;
					break;
				case 3 :
					h1 += w - 1 ;
					break;
				default :
					break;
				}
				// A turn writes no++ onto the same cell again, so labels along the spiral are not
				// consecutive; only which cells get walked affects the walls.
				while(go){
					rooms[h1, e] = no++ ;
					switch(dir){
					case 0 : 
						if(e != MAX_X && rooms[h1, e+1] == areaval){
							conns[h1, e] ^= 8 ;
							e++ ;
							conns[h1, e] ^= 4 ;
						}else if(rooms[h1+1, e] == areaval){
							dir++ ;
						}else{
							go = false ;
						}
						break;
					case 1:
						if(h1 != MAX_Y && rooms[h1+1, e] == areaval){
							conns[h1, e] ^= 2 ;
							h1++ ;
							conns[h1, e] ^= 1 ;
						}else if(rooms[h1, e-1] == areaval){
							dir++ ;
						}else{
							go = false ;
						}
						break;
					case 2:
						if(e != 0 && rooms[h1, e-1] == areaval){
							conns[h1, e] ^= 4 ;
							e-- ;
							conns[h1, e] ^= 8 ;
						}else if(rooms[h1-1, e] == areaval){
							dir++ ;
						}else{
							go = false ;
						}
						break;
					case 3:
						if(h1 != 0 && rooms[h1-1, e] == areaval){
							conns[h1, e] ^= 1 ;
							h1-- ;
							conns[h1, e] ^= 2 ;
						}else if(rooms[h1, e+1] == areaval){
							dir++ ;
						}else{
							go = false ;
						}
						break;
					default :
						break;
					}
					dir &= 3 ;
				}
				
			}
			
			
			// Every set bit becomes a wall entry. Both cells of a pair always hold the same state
			// for their shared wall, so the double writes agree.
			for (c = 0; c < MAX_Y; c ++){
				for (e = 0; e < MAX_X; e ++){
					if ((conns[c, e] & 1) == 1){
						st[c * 2 + 1 - 1, e * 2 + 1] = 1;
					}
					if ((conns[c, e] & 2) == 2){
						st[c * 2 + 1 + 1, e * 2 + 1] = 1;
					}
					if ((conns[c, e] & 4) == 4){
						st[c * 2 + 1, e * 2 + 1 - 1] = 1;
					}
					if ((conns[c, e] & 8) == 8){
						st[c * 2 + 1, e * 2 + 1 + 1] = 1;
					}
				}
			}
			
			return st;
		}
		/// <summary>
		/// Adds one cell to the dug region. It lists every wall from a dug cell (positive) to an
		/// undug cell (0), picks one, gives the new cell the old label plus 1 and opens the wall on
		/// both sides. Each new cell joins exactly one dug cell, so the dug cells form a tree.
		/// Returns the number of choices, which is 0 once none are left.
		/// </summary>
		int mode2_find(int[,] rooms , int[,] conns , MersenneTwisterRandom.MersenneTwister rd) {
			List<Tuple<int,int,int> > cand = new List<Tuple<int, int, int>>();
			int n;
	
			
			for(int y= 0 ; y<MAX_X ;y++){
				for(int x= 0 ;x<MAX_X ;x++){
					if(rooms[y,x]>0){
						if( y!=0  && rooms[y-1,x]==0){
							cand.Add(new Tuple<int, int, int>(x,y,1));
						}	
						if( y!=MAX_Y-1  && rooms[y+1,x]==0){
							cand.Add(new Tuple<int, int, int>(x,y,2));
						}	
						if( x!=0  && rooms[y,x-1]==0){
							cand.Add(new Tuple<int, int, int>(x,y,4));
						}	
						if( x!=MAX_X-1  && rooms[y,x+1]==0){
							cand.Add(new Tuple<int, int, int>(x,y,8));
						}	

					}
					
				}
			}
			if(cand.Count() == 0){
				return 0;
			}
			n = rd.myNext()%cand.Count() ;
			switch(cand[n].Item3 ){
				case 1 :
					rooms[cand[n].Item2-1,cand[n].Item1] = rooms[cand[n].Item2,cand[n].Item1]+1 ;
					conns[cand[n].Item2,cand[n].Item1]^=1 ;
					conns[cand[n].Item2-1,cand[n].Item1]^=2 ;
					break;
				case 2 :
					rooms[cand[n].Item2+1,cand[n].Item1] = rooms[cand[n].Item2,cand[n].Item1]+1 ;
					conns[cand[n].Item2,cand[n].Item1]^=2 ;
					conns[cand[n].Item2+1,cand[n].Item1]^=1 ;
					break;
				case 4 :
					rooms[cand[n].Item2,cand[n].Item1-1] = rooms[cand[n].Item2,cand[n].Item1]+1 ;
					conns[cand[n].Item2,cand[n].Item1]^=4 ;
					conns[cand[n].Item2,cand[n].Item1-1]^=8 ;
					break;
				case 8 :
					rooms[cand[n].Item2,cand[n].Item1+1] = rooms[cand[n].Item2,cand[n].Item1]+1 ;
					conns[cand[n].Item2,cand[n].Item1]^=8 ;
					conns[cand[n].Item2,cand[n].Item1+1]^=4 ;
					break;
				default : 
					break;
			}
			return cand.Count() ;
		}


		/// <summary>
		/// Starts from mode2's maze, walls the outer edge and lays RM/2 rectangles. Each
		/// rectangle's outline is walled and about a quarter of its inner outline slots become
		/// doors. Inside the rectangle, mode2's walls stay.
		/// </summary>
		public int[,] mode4(int seed){
			int[,] mzs = mode2(seed);
			int[,] rooms = new int[MAX_Y,MAX_X];
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(seed);


			mzs[0,0] = seed ; 
			int j;

			for(j=0 ; j<MAX_X ;j++){
				mzs[0,j*2+1]=1;
				mzs[MAX_Y*2,j*2+1]=1;
			}

			for(j=0 ; j<MAX_Y ;j++){
				mzs[j*2+1,0]=1;
				mzs[j*2+1,MAX_X*2]=1;
			}




			int i,dd,w,h,px,py,kk;
			int retry = 0 ;
			// i advances only when a rectangle is placed. After 200 rejections in a row, the next
			// rectangle is placed over existing ones and the count resets.
			for(i=0 ; i<RM/2;){
				w = 1 + rd.myNext()%RS ; 
				h = 1 + rd.myNext()%RS ;
				px = rd.myNext()%(1+MAX_X-w) ;
				py = rd.myNext()%(1+MAX_Y-h) ;
				kk = 0 ;
				for(dd= 0 ; dd<h ;dd ++ ){
					for(j= 0 ;j<w ;j++ ){
						if(rooms[dd+py,j+px]!=0 ){
							kk++;
							goto EXITFOR;
						}
					}
				}
				
				EXITFOR : 
				if(kk != 0){
					retry++ ;
					if(retry < 200){
						continue ;
					}
					retry=0 ;
				}

                for(dd =0 ; dd<h ; dd ++){
					for(j= 0 ; j<w; j ++){
						rooms[dd+py,j+px] = i+1 ;
					}
				}

				// walls lists the outline slots that are not on the grid's edge, and only these
				// can become doors. Example: a 3x2 rectangle away from the edge has 3+3+2+2=10
				// slots and gets 10/4=2 doors.
				List<Point> walls = new List<Point>();

				for(j= 0 ;j<w;j ++){
					mzs[py*2 , (j+px)*2+1]  = 1 ;
					Point p = new Point((j+px)*2+1, py*2);
					if(p.Y!=0){
						walls.Add(p);
					}
					mzs[(py+h)*2 , (j+px)*2+1]  = 1 ;
					
					p = new Point((j+px)*2+1, (py+h)*2);
					if(p.Y!=MAX_Y*2){
						walls.Add(p);
					}
						
				}
				for(j= 0 ;j<h;j ++){
					mzs[(j+py)*2+1 , px*2  ]  = 1 ;
					Point p= new Point(px*2 , (j+py)*2+1);
					if(p.X!=0){
						walls.Add(p);
					}

					mzs[(j+py)*2+1 , (px+w-1)*2+2  ]  = 1 ;
					
					p= new Point((px+w-1)*2+2 , (j+py)*2+1);
					if(p.X!=MAX_X*2){
						walls.Add(p);
					}
					
				}

				// Integer division happens first, so this is walls.Count/4 rounded down.
				int doors =(int)Math.Floor(0.8+walls.Count /4 ) ;

				// walls needs at least doors different candidates or the loop never ends.
				for(kk=0 ;kk<doors ; ){
					// Draws again until it hits a slot that is not yet a door, so each pass adds
					// one new door. A slot made a door by an earlier rectangle counts as taken.
					int pick = rd.myNext()% walls.Count ;
					if(mzs[walls[pick].Y,walls[pick].X]!=2){
						mzs[walls[pick].Y,walls[pick].X] = 2 ;
						kk++ ;
					}
				}
				
				i++;
				retry=0;
			}



		
			
			return mzs;
		}
		
	}
}
