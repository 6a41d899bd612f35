using UnityEngine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MakeMaze
{
	public class CMaze{
		public int[,] cur ;
		public List<int[,]> labyrinth	;
		public List<Tuple<int,Point>> kaidan ;
		public Dictionary<Tuple<int,int>,GRPInfo> ginf	;

		public int start_lv;
		public int end_lv;
		/// <summary>
		/// Returns (floors in a set, first level of the tier). Example: level 12 gives (3,10), so
		/// levels 10-12, 13-15 and 16-18 each form one three-floor set.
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
		public int MAX_Y = 20 ;

		//軸にかかわらず最大マス数
		public int MAX_SZ = 400 ;

		//部屋構築について
		public int RM = 70 ;
		public int RS = 7  ;



		public CMaze(){
		}


		public CMaze(int lv){ 
			Tuple<int ,int> abc = calcu(lv);
			labyrinth = new List<int[,]> ();
			// Offset of this level inside its set. Example: lv=14 with (3,10) gives (14-10)%3=1,
			// so the set is levels 13..15 and this level is labyrinth[1].
			int choice = (lv-abc.Item2) % abc.Item1 ;
			for(int i=0 ; i<abc.Item1 ;i++){
				labyrinth.Add(make1st(lv-choice+i));
			}
			start_lv = lv-choice ;
			end_lv = lv - choice + abc.Item1 - 1 ;
			MakeGroupInfo();
			if(abc.Item1==1){
				singleCorrect(labyrinth[0],0);
				// Each pass can merge groups and refreshes ginf, so the next pass runs only while
				// more than one reachable area remains.
				if(ginf.Count!=1)singleCorrect(labyrinth[0],1);
				if(ginf.Count!=1)singleCorrect2(labyrinth[0]);
				Numbering (labyrinth[0],99);
				Point bp = BossPoint(lv);
				Point ppbp = BossPoint(lv-1);
				// Room (x,y) maps to grid cell (2y+1, 2x+1). The boss cell is marked 3 and the
				// previous level's boss cell 1; this must happen after Numbering, which zeroes
				// every room cell.
				labyrinth[0][bp.Y*2+1,bp.X*2+1]=3;
				labyrinth[0][ppbp.Y*2+1,ppbp.X*2+1]=1;
			}else{
				MultiCorrect();
				for(int i=0 ; i<abc.Item1 ;i++){
					Numbering (labyrinth[i],99);

					Point bp = BossPoint(lv-choice+i);
					Point ppbp = BossPoint(lv-choice+i-1);
					labyrinth[i][bp.Y*2+1,bp.X*2+1]=3;
					labyrinth[i][ppbp.Y*2+1,ppbp.X*2+1]=1;
				}
				// Stairs join floor i and floor i+1 at the same grid cell: 2 on the upper floor, 4
				// on the lower. Written last so Numbering does not erase them.
				foreach(var aa in kaidan){
					labyrinth[aa.Item1][aa.Item2.Y,aa.Item2.X]=2;
					labyrinth[aa.Item1+1][aa.Item2.Y,aa.Item2.X]=4;
				}
			}

			// cur is the floor for the requested level, not the first floor of the set.
			cur = labyrinth[choice];
		}

		/// <summary>
		/// Uses the wall value 1, door value 2 and the Numbering labels (group*MAX_SZ + distance)
		/// to open doors and choose stair cells until every floor of the set is reachable.
		/// </summary>
		public void MultiCorrect(){



			// Seeded from the first floor's level, so the same set always gets the same
			// corrections.
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(labyrinth[0][0,0]);
			Point[] ppbp = new Point[5];
			Point[] bp = new Point[5];
			int ll = start_lv ;
			for(int i=0 ;i<labyrinth.Count ;i++){
				bp[i] = BossPoint(ll);
				bp[i].X = bp[i].X*2+1;
				bp[i].Y = bp[i].Y*2+1;
				ppbp[i] = BossPoint(ll-1);
				ppbp[i].X = ppbp[i].X*2+1;
				ppbp[i].Y = ppbp[i].Y*2+1;
				ll++;
			}


			//行き止まりの除去(非BOSS)であり復活となる
			foreach(var check in ginf){
				// Groups of 10 rooms or fewer get one random wall next to their first or farthest
				// room turned into a door. Only walls (1) change; a cell that is already a door
				// stays as it is.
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
					// The Y bound reuses MAX_X; this matches MAX_Y only while the grid is square.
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
			foreach(var check in ginf){
				// Stair candidates need a group on a floor that has one below it, with a path at
				// least MAX_X/4 steps long (5 for a 20-wide grid).
				if(check.Value.floor!=labyrinth.Count-1 && check.Value.end_val-check.Value.start_val>=MAX_X/4){
					// Both ends must lie more than 6 grid cells from this floor's boss, the next
					// floor's boss and this floor's entry, so stairs do not crowd those cells.
					if(!AroundPoint(bp[check.Value.floor],check.Value.start,6) && !AroundPoint(bp[check.Value.floor+1],check.Value.start,6) && !AroundPoint(ppbp[check.Value.floor],check.Value.start,6)){
						if(!AroundPoint(bp[check.Value.floor],check.Value.end,6) && !AroundPoint(bp[check.Value.floor+1],check.Value.end,6) && !AroundPoint(ppbp[check.Value.floor],check.Value.end,6)){
							int fg2 = labyrinth[check.Value.floor+1][check.Value.start.Y,check.Value.start.X]/MAX_SZ;
							int fg3 = labyrinth[check.Value.floor+1][check.Value.end.Y,check.Value.end.X]/MAX_SZ;
							// A stair is kept only where the two ends land in different groups on
							// the floor below, so going down can link areas there.
							if( fg2 != fg3){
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
				Dictionary<int,int> haiyuu = new Dictionary<int, int>();
				int bufnum = labyrinth[i][ppbp[i].Y,ppbp[i].X]/MAX_SZ;
				haiyuu.Add(bufnum,1);
				for(int j=0 ;j<MAX_Y ;j++){
					for(int k=0 ;k<MAX_X ;k++){
						bufnum = labyrinth[i][j*2+1,k*2+1]/MAX_SZ;
						if(!haiyuu.ContainsKey(bufnum)){
							haiyuu.Add(bufnum,1);
							int ax = ConnectRoom(labyrinth[i],haiyuu,bufnum);
							if(ax!=-1 && !haiyuu.ContainsKey(ax) ){
								haiyuu.Add(ax,1);
							}
						}
					}
				}
				ll++;
			}



			int myLoop =0;
			//エレベーターとそのひとつ下の中継点の生成
			List<Point> ssmv = new List<Point> ();
			// Walls the boss room on all four sides and then opens one of them at random. The joining
			// below comes after it, so an area that was reached only through the boss room is joined
			// again, at times by another door into the boss room.
			for(int lvc =0 ;lvc<labyrinth.Count ; lvc++){
				labyrinth[lvc][bp[lvc].Y+1,bp[lvc].X]=1;
				labyrinth[lvc][bp[lvc].Y-1,bp[lvc].X]=1;
				labyrinth[lvc][bp[lvc].Y,bp[lvc].X+1]=1;
				labyrinth[lvc][bp[lvc].Y,bp[lvc].X-1]=1;
				ssmv = new List<Point> ();
				if(bp[lvc].X != 1){
					ssmv.Add(new Point(bp[lvc].X-1,bp[lvc].Y));
				}
				if(bp[lvc].X != MAX_X*2-1){
					ssmv.Add(new Point(bp[lvc].X+1,bp[lvc].Y));
				}
				if(bp[lvc].Y != 1){
					ssmv.Add(new Point(bp[lvc].X,bp[lvc].Y-1));
				}
				if(bp[lvc].Y != MAX_Y*2-1){
					ssmv.Add(new Point(bp[lvc].X,bp[lvc].Y+1));
				}
				myLoop = rd.myNext() % ssmv.Count ;
				labyrinth[lvc][ssmv[myLoop].Y,ssmv[myLoop].X]=2;
			}
			myLoop =0;
			while(true){
				MakeGroupInfo();
				// Stops once there is one group per floor, meaning every floor is fully connected,
				// or after 10 rounds, so a layout that cannot be joined still ends.
				if(ginf.Count==labyrinth.Count)break;
				if(++myLoop>=10)break;
				for(int i=0 ;i<labyrinth.Count ;i++){
					Dictionary<int,int> haiyuu = new Dictionary<int, int>();
					int bufnum = labyrinth[i][ppbp[i].Y,ppbp[i].X]/MAX_SZ;
					haiyuu.Add(bufnum,1);
					for(int j=0 ;j<MAX_Y ;j++){
						for(int k=0 ;k<MAX_X ;k++){
							bufnum = labyrinth[i][j*2+1,k*2+1]/MAX_SZ;
							if(!haiyuu.ContainsKey(bufnum)){
								haiyuu.Add(bufnum,1);
								int ax = ConnectRoom(labyrinth[i],haiyuu,bufnum);
								if(ax!=-1 && !haiyuu.ContainsKey(ax) ){
									haiyuu.Add(ax,1);
								}
							}
						}
					}
					ll++;
				}
			}
		}

		/// <summary>
		/// Opens a door between group and a touching group, choosing a group not yet in zz first.
		/// Only left and upper neighbours are scanned. Returns the other group, or -1 when nothing
		/// touches it. Writes into st directly.
		/// </summary>
		public int ConnectRoom(int[,] st,Dictionary<int,int> zz,int group){

			int xx,yy,zzz;
			List<Tuple<int,Point> > zngo = new List<Tuple<int, Point>> ();
			List<Tuple<int,Point> > room = new List<Tuple<int, Point>> ();

			for(yy=0 ;yy<MAX_Y ;yy++){
				for(xx=0 ;xx<MAX_X ;xx++){
					zzz = st[yy*2+1,xx*2+1]/MAX_SZ ;
					if(group == zzz){
						if (xx!=0){
							zzz = st[yy*2+1,(xx-1)*2+1]/MAX_SZ ;
							if(zzz!=group ){
								if(zz.ContainsKey(zzz)){
									zngo.Add(new Tuple<int, Point>( zzz, new Point(xx*2+1-1,yy*2+1) ));
								}else{
									room.Add(new Tuple<int, Point>( zzz, new Point(xx*2+1-1,yy*2+1) ));
								}
							}
						}
						if(yy!=0){
							zzz = st[(yy-1)*2+1,xx*2+1]/MAX_SZ ;
							if(zzz!=group ){
								if(zz.ContainsKey(zzz)){
									zngo.Add(new Tuple<int, Point>(zzz, new Point(xx*2+1,yy*2+1-1) ));
								}else{
									room.Add(new Tuple<int, Point>(zzz, new Point(xx*2+1,yy*2+1-1) ));
								}

							}
						}
					}
				}
			}
			if(room.Count!=0){
				st[room[0].Item2.Y,room[0].Item2.X] = 2 ;
				return room[0].Item1 ;
			}
			if(zngo.Count!=0){
				st[zngo[0].Item2.Y,zngo[0].Item2.X] = 2 ;
				return zngo[0].Item1 ;
			}

			return -1 ;
		}
		public bool AroundPoint(Point Ba,Point ff , int range){
			if(Ba.X - range <= ff.X && ff.X <= Ba.X+range && Ba.Y-range <= ff.Y && ff.Y <= Ba.Y+range){
				return true ;
			}
			return false;
		}

		//一本道の対策 ドアを開ける
		public void singleCorrect2(int[,] _st){
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_st[0,0]);
			Dictionary<Tuple<int,int>, List<Point> > hehe = new Dictionary<Tuple<int, int>, List<Point>>();
			for(int y=0 ;y<MAX_Y ;y++){
				for(int x=0 ;x<MAX_X ;x++){
					int num = _st[y*2+1,x*2+1]/MAX_SZ ;
					if(x!=0){
						if(_st[y*2+1,x*2+1-1]==1){
							int num_r = _st[y*2+1,(x-1)*2+1]/MAX_SZ ;
							if(num != num_r ){
								int nn1 = Math.Min(num,num_r);
								int nn2 = Math.Max(num,num_r);
								if(hehe.ContainsKey(new Tuple<int,int>(nn1,nn2 ))){
									hehe[new Tuple<int,int>(nn1,nn2 ) ].Add(new Point(x*2+1-1,y*2+1) );
								}else {
									List<Point> ss = new List<Point>();
									ss.Add(new Point(x*2+1-1,y*2+1) );
									hehe.Add(new Tuple<int, int>(nn1, nn2),ss );
								}
							}
						}
					}




					if(y!=0){
						if(_st[y*2+1-1,x*2+1]==1){
							int num_u = _st[(y-1)*2+1,x*2+1]/MAX_SZ ;
							if(num != num_u ){
								int nn1 = Math.Min(num,num_u);
								int nn2 = Math.Max(num,num_u);
								if(hehe.ContainsKey(new Tuple<int,int>(nn1,nn2 ))){
									hehe[new Tuple<int,int>(nn1,nn2 ) ].Add(new Point(x*2+1,y*2+1-1) );
								}else {
									List<Point> ss = new List<Point>();
									ss.Add(new Point(x*2+1,y*2+1-1) );
									hehe.Add(new Tuple<int, int>(nn1, nn2),ss );
								}
							}
						}
					}



				}
			}
			foreach(var dd in hehe){
				Point brr =  dd.Value[rd.myNext() % dd.Value.Count] ;
				_st[brr.Y,brr.X]=2;
			}
		}
		//の行き止まりと調整 cmc = 0 end / cmc = 1 start
		public void singleCorrect(int[,] _st , int cmc){
			MersenneTwisterRandom.MersenneTwister rdr = new MersenneTwisterRandom.MersenneTwister(_st[0,0]+cmc);
			foreach(var hoge in ginf){
				Point test =hoge.Value.start ;
				if(cmc==0){
					test = hoge.Value.end ;
				}
				int fpersu = _st[test.Y,test.X];
				int weeeo1 =-1;
				int weeeo2 =-1;
				int weeeo3 =-1;
				int weeeo4 =-1;
				if( test.Y != 1){
					// Two steps is the neighbouring room cell; the single step in between is the
					// wall checked below.
					weeeo1 = _st[test.Y-2,test.X];
				}
				if(test.Y != MAX_Y * 2 - 1){
					weeeo2 = _st[test.Y+2,test.X];
				}
				if( test.X != 1){
					weeeo3 = _st[test.Y,test.X-2];
				}
				if(test.X != MAX_X * 2 - 1){
					weeeo4 = _st[test.Y,test.X+2];
				}
				List<Point> wwffmm = new List<Point>();
				if(weeeo1 != -1 && fpersu/MAX_SZ != weeeo1/MAX_SZ){
					wwffmm.Add(new Point(test.X,test.Y-1));
				}
				if(weeeo2 != -1 && fpersu/MAX_SZ != weeeo2/MAX_SZ){
					wwffmm.Add(new Point(test.X,test.Y+1));
				}
				if(weeeo3 != -1 && fpersu/MAX_SZ != weeeo3/MAX_SZ){
					wwffmm.Add(new Point(test.X-1,test.Y));
				}
				if(weeeo4 != -1 && fpersu/MAX_SZ != weeeo4/MAX_SZ){
					wwffmm.Add(new Point(test.X+1,test.Y));
				}
				if (wwffmm.Count != 0){
					int amaagk = rdr.myNext() % wwffmm.Count ;
					_st[wwffmm[amaagk].Y,wwffmm[amaagk].X] = 2 ;
				}



		}	
			MakeGroupInfo();
		}



		/// <summary>
		/// ginf entry per (floor, group): start and end are grid cells of the smallest and largest
		/// distance label, cnt is the room count.
		/// </summary>
		public class GRPInfo{
			public Point start ;
			public int start_val ;
			public Point end ;
			public int end_val ;
			public int cnt ;
			public int floor;
			public override string ToString(){
				
				return "("+floor.ToString().PadLeft(2)+")"+" cnt:"+cnt.ToString().PadLeft(3)+ " s:("+start.X.ToString().PadLeft(2)+","+start.Y.ToString().PadLeft(2)+")<"+start_val.ToString().PadLeft(2)+"> e:("+end.X.ToString().PadLeft(2)+","+end.Y.ToString().PadLeft(2)+")<"+end_val.ToString().PadLeft(2)+">";
			}
		}



		//group 情報 start 始点座標 end 終点座標 cnt 部屋要素
	
		public void MakeGroupInfo(){
			// Rebuilt from scratch, so keys from an earlier layout never remain. Numbering(99)
			// clears room cells first; mode 2 then gives labels.
			ginf = new Dictionary<Tuple<int, int>, GRPInfo>() ;
			for(int i=0 ;i<labyrinth.Count ;i++){
				Numbering(labyrinth[i],99);
				Numbering(labyrinth[i],2);
				MakeGroupInfoSub(labyrinth[i],i);

			}

		}
		
		public void MakeGroupInfoSub(int[,] stg , int _f) {
			for(int i=1 ;i<MAX_Y*2+1 ;i+=2 ){
				for(int j=1 ;j<MAX_X*2+1 ;j+=2){
					// Right after Numbering every room cell holds a label, so -1 is never seen
					// here.
					if (-1 != stg[i,j]){
						int ptr = stg[i,j]/MAX_SZ ;
						int zzn = stg[i,j]%MAX_SZ ;

						GRPInfo aaa;
						if(ginf.ContainsKey(new Tuple<int,int>(_f,ptr) )){
							aaa = ginf[new Tuple<int,int>(_f,ptr)];
							aaa.cnt++;
							if(aaa.start_val>zzn ){
								aaa.start = new Point(j,i);
								aaa.start_val = zzn;
							}
							if(aaa.end_val<zzn ){
								aaa.end = new Point(j,i);
								aaa.end_val = zzn;
							}

							ginf[new Tuple<int,int>(_f,ptr) ] = aaa ;

						}else{
							aaa = new GRPInfo();
							aaa.floor = _f;
							aaa.cnt = 1;
							aaa.start = new Point (j,i);
							aaa.end = new Point (j,i);
							aaa.start_val = zzn ;
							aaa.end_val =zzn;
							ginf.Add(new Tuple<int,int>(_f,ptr) ,aaa);
						}
					}
				}
			}

		}

		//四隅かどうかの判定のとこ　BOSS判定に採用
		public int zoneL(int MAXX,int MAXY, int _x , int _y){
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
		/// True when |a-b| &gt; sa. With sa=0 any difference counts as a wall; the default 5 lets
		/// nearby numbers share one room.
		/// </summary>
		public bool Judge(int _a ,int _b , int sa = 5 ){
			_a = Math.Abs(_a-_b);
			if(_a>sa)return true;
			return false;
		}

		/// <summary>
		/// Fills _rct with spirals. _md 0-7 chooses the seed corners, any other value 3-5 random
		/// seeds. With anomaly set, about 1 in 16 cells keeps its old walls and the seed changes.
		/// </summary>
		public void Uzumaki(int[,] _mz, int _md , Rectangle _rct , int anomaly){
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_mz[0,0]+anomaly);
			int i ,j ;
			//まっさらmz

			for(i=0 ;i<_rct.Height ; i++){
				for(j=0 ;j<_rct.Width ; j++){
					if(anomaly==0 || (rd.myNext()&15) != 0 ){

						int nrm = ( j + _rct.Left)*2+1 ;
						int ank = ( i +_rct.Top )*2+1 ;

						_mz[ank,nrm] = -1 ;
						_mz[ank-1,nrm] = 0 ; 
						_mz[ank+1,nrm] = 0 ;
						_mz[ank,nrm-1] = 0 ; 
						_mz[ank,nrm+1] = 0 ;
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
					int xxx =3 + rd.myNext()%3 ;
					
					while(xxx != 0){
						xxx-- ;
						_rooms[rd.myNext()%_rct.Height , rd.myNext()%_rct.Width] = xxx*100+1;
					}
					break;
				
			}
			int nn = 1 ;
			int kk ;
			int rr = MAX_SZ ;
			bool tt = ((rd.myNext()&1)==1);
			// Bounded at MAX_SZ steps in case some cells can never be reached; otherwise ends when
			// no cell is still 0.
			while(rr!=0){
				rr-- ;
				if(tt){
					roteto_L(_rooms , nn );

				}else{
					roteto_R(_rooms , nn );
				}
				nn++ ;
				
				kk = 0 ;
				for(i=0 ;i<_rct.Height ; i++){
					for(j=0 ;j<_rct.Width ; j++){
						if(_rooms[i,j] == 0 ){
							kk++;
						}
					}
				}
				
				if(kk==0)break;
			}
			
			for(i=0 ;i<_rct.Height ; i++){
				for(j=0 ;j<_rct.Width ; j++){
					
					int nrm = ( j + _rct.Left)*2+1 ;
					int ank = ( i +_rct.Top )*2+1 ;
					
					// Spiral values that differ by more than 1 are not consecutive steps, so a
					// wall goes between them.
					if(i ==0 || Judge(_rooms[i-1,j],_rooms[i,j],1) ){
						_mz[ank-1,nrm] = 1 ;
					}
					
					if(i == _rct.Height-1 || Judge(_rooms[i+1,j],_rooms[i,j],1) ){
						_mz[ank+1,nrm] = 1 ;
					}
					
					if(j ==0 || Judge(_rooms[i,j-1],_rooms[i,j],1) ){
						_mz[ank,nrm-1] = 1 ;
					}
					
					if(j == _rct.Width-1 || Judge(_rooms[i,j+1],_rooms[i,j],1) ){
						_mz[ank,nrm+1] = 1 ;
					}
				}
			}

		}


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
		/// Copies the wall pattern of rc and repeats it across the whole grid. Example: with a
		/// 5-wide rc, room column 7 copies column 2.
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
			int wwwdddss = st.GetLength(0)/2 ;
			int wwwaaass = st.GetLength(1)/2;
			for(int y=0 ;y<wwwdddss ;y++){
				for(i=0 ;i<wwwaaass ;i++){
					st[y*2+1 , i*2+1+1] = cpyst[y%rc.Height*2+1 , i%rc.Width*2+1 +1 ];
					st[y*2+1 , i*2+1-1] = cpyst[y%rc.Height*2+1 , i%rc.Width*2+1 -1 ];
					st[y*2+1+1, i*2+1] = cpyst[y%rc.Height*2+1+1 , i%rc.Width*2+1];
					st[y*2+1-1, i*2+1] = cpyst[y%rc.Height*2+1-1 , i%rc.Width*2+1 ];
				}
			}
			
		}



		//Point前提とした読み替え
		public void Ring(int[,] st,Rectangle rc){
			// Concentric rings: the border of rc is 1 and each layer inward is one higher; walls
			// go between different layers, so rings are closed unless other passes open them.
			int thed , coo ;
			int[,] tklt = new int[rc.Height,rc.Width];
			int nn = 0 ; 
			
			
			for(coo=0 ;coo<rc.Width ;coo++){
				tklt[ 0 , coo ] = nn+1 ;
				tklt[rc.Height-1 , coo] = nn+1 ;
			}
			for(thed=0 ;thed<rc.Height ;thed++){
				tklt[thed , 0 ] = nn+1 ;
				tklt[thed , rc.Width-1  ] = nn+1 ;
			}
			
			nn++ ;
			while(true){
				int zz = 0;
				for(thed=0 ;thed<rc.Height ;thed++){
					for(coo=0 ;coo<rc.Width ;coo++){
						if(tklt[thed,coo]==0 ){
							zz++ ;
						}
					}
				}
				if(zz==0)break;
				for(thed=0 ;thed<rc.Height ;thed++){
					for(coo=0 ;coo<rc.Width ;coo++){
						if(tklt[thed,coo]==nn){
							if(thed!=0 && tklt[thed-1,coo]==0){
								tklt[thed-1,coo] = nn+1 ;
							}
							if(thed!=rc.Height-1 && tklt[thed+1,coo]==0){
								tklt[thed+1,coo] = nn+1 ;
							}
							if(coo!=0 && tklt[thed,coo-1]==0){
								tklt[thed,coo-1] = nn+1 ;
							}
							if(coo!=rc.Width-1 && tklt[thed,coo+1]==0){
								tklt[thed,coo+1] = nn+1 ;
							}
						}
					}
				}
				nn++ ;
			}
			
			for(thed = 0 ;thed<rc.Height ;thed++){
				for(coo= 0 ;coo<rc.Width ;coo++){
					int ax = (coo+rc.Left)*2+1 ;
					int ay = (thed+rc.Top)*2+1 ;
					
					
					if(thed==0 || Judge(tklt[thed-1,coo] , tklt[thed,coo] , 0 )  ){
						st[ay-1,ax] = 1 ;
					}else {
						st[ay-1,ax] = 0;
					}
					
					if(thed==rc.Height-1 || Judge(tklt[thed+1,coo] , tklt[thed,coo] ,0  )  ){
						st[ay+1,ax] = 1 ;
					}else{
						st[ay+1,ax] = 0;
					}
					
					if(coo==0|| Judge(tklt[thed,coo-1] , tklt[thed,coo] ,0    )   ){
						st[ay,ax-1] = 1 ;
					}else{
						st[ay,ax-1] = 0;
					}
					if(coo==rc.Width-1 ||  Judge(tklt[thed,coo+1] , tklt[thed,coo]  ,0 )  ){
						st[ay,ax+1] = 1 ;
					}else {
						st[ay,ax+1] = 0;
					}
					
				}
			}
			
			
		}
		
		
		//rcの領域に部屋を加える

		public void makeRooms(int[,] st,Rectangle rc){
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);


			int[,] rooms =  new int[ rc.Height , rc.Width ];

			int i, j, c,kk,nx,ny,nh,nz,mm,nn ;

			for(  i = 0; i < rc.Height; i ++){
				for(   j = 0; j < rc.Width; j ++){
					int rr = (j+rc.Left)*2 + 1;
					int ll = (i+rc.Top)*2 + 1;
					st[ll+1, rr]= 0  ;
					st[ll-1, rr]= 0  ;
					st[ll, rr+1]= 0  ;
					st[ll, rr-1]= 0  ;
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


			List<Point> yyhh = new List<Point>();
			int miss = 0 ;
			for(   kk = 3; kk > 0;   ){
				if(miss >= 10)break;
				
				// rc must be at least 4 wide and high or this modulus is zero or negative.
				nx = rd.myNext() % (rc.Width-3);
				ny = rd.myNext() % (rc.Height-3);
				
				if(nx > ny) {
					nh = 3;
					nz = 2;
				} else  {
					nh = 2;
					nz = 3;
				}
				
				bool flg = false;
				for(  i = 0; i < nz; i ++){
					for(   j = 0; j < nh; j ++){
						if(rooms[ny + i, nx + j] != 0){
							flg = true;
							miss++;
							break;
						}
					}
					if(flg == true)break;
				}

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
					for(  i = 0; i < nz; i ++){
						for(   j = 0; j < nh; j ++){
							rooms[ny + i, nx + j] = 10+kk;
						}
					}
					if(nx > ny) {
						for(  j = ny - 1; j != -1; j --){
							rooms[j, nx + 1] = 90+kk;
						}
					}else  {
						for(   c = nx - 1; c != -1; c --){
							rooms[ny + 1, c] = 90+kk;
						}
					}
					for(   i = 0; i < rc.Height; i ++){
						for(   j = 0; j < rc.Width; j ++){
							mm = (j+rc.Left) * 2 +1;
							nn = (i+rc.Top) * 2 +1;
							int aa = rooms[i , j];
							if(i > 0 && Judge(aa, rooms[i-1, j])){
								st[nn-1, mm]= 1  ;
							}
							if(i < rc.Height-1 && Judge(aa, rooms[i+1, j])){
								st[nn+1, mm]= 1  ;
							}
							if(j > 0 && Judge(aa, rooms[i, j-1])){
								st[nn, mm-1]= 1  ;
							}
							if(j < rc.Width-1 && Judge(aa, rooms[i, j+1])){
								st[nn, mm+1]= 1  ;
							}
						}
					}

					if(nx > ny) {
						mm = ( nx+rc.Left +1) * 2+ 1 ;
						nn = rc.Top * 2+1 ;
						// Opens the outer wall where the corridor reaches the rc edge. Doors into
						// the rooms are recorded and set only after all rooms are placed, since
						// the wall redraw above would cover them.
						st[nn-1, mm]= 0  ;

						nn = (ny+rc.Top) * 2+1 ;
						yyhh.Add(new Point(mm,nn-1));
					} else  {
						mm = (rc.Left)*2 +1;
						nn = (ny+rc.Top+1)*2+1 ;
						st[nn , mm-1]= 0  ;
						
						mm = (nx+rc.Left)*2 +1;
						yyhh.Add(new Point(mm-1,nn));
					}

					if(--kk == 0){
						break;
					}
				}
			}

			foreach(var cc in yyhh ){
				st[cc.Y,cc.X]=2;
			}	
			
		}

		public void makeMaze(int[,] st,Rectangle rc){
			
			int i, j ;
			int[,] rooms = new int [rc.Height * 2 + 2 , rc.Width * 2 + 2 ];

			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);


			for(i = 0;i < rc.Width ;i ++){
				rooms[0,i*2] = 1;
				rooms[rc.Height*2,i*2] = 1;
			}
			for(i = 0;i < rc.Height ;i ++){
				rooms[i*2, 0] = 1 ;

				rooms[i*2, rc.Width*2] = 1 ;
				
			} 
			
			// Grows walls from the border along pillar positions; each new wall joins one unused
			// pillar, so the walls form a tree and the passages stay connected without loops.
			for( ; ; ){
				List<Tuple<int,int,int,int>> dajji = new List<Tuple<int, int, int, int>>();
				for(j = 0 ;j < rc.Height+1 ;j ++){
					for(i = 0 ;i < rc.Width+1 ;i ++){
						if(rooms[j*2, i*2] == 1){
							if(i != 0 &&  rooms[j*2, i*2-2] == 0 ){
								dajji.Add(new Tuple<int, int, int, int>(i*2-1, j*2, i*2-2, j*2));
							}
							if(i != rc.Width &&  rooms[j*2, i*2+2] == 0 ){
								dajji.Add(new Tuple<int, int, int, int>(i*2+1, j*2, i*2+2, j*2));
							}
							if(j != 0 && rooms[j*2-2, i*2] == 0  ){
								dajji.Add(new Tuple<int, int, int, int>(i*2, j*2-1, i*2, j*2-2));
							}
							if(j != rc.Height && rooms[j*2+2, i*2] == 0  ){
								dajji.Add(new Tuple<int, int, int, int>(i*2, j*2+1, i*2, j*2+2));
							}	
						}
					}
				}
				if(dajji.Count == 0){
					break ;
				}
				int where = rd.myNext() % dajji.Count ;
				rooms[dajji[where].Item2, dajji[where].Item1 ] = 1 ;
				rooms[dajji[where].Item4, dajji[where].Item3 ] = 1 ;
			}



			// These outer cells lie on the rc border and are forced to walls, so the maze is
			// closed where it joins the rest of the grid.
			for(i = 0;i < rc.Width ;i ++){
				rooms[0, i*2+1] = 1;
				rooms[(rc.Height-1)*2+1+1, i*2+1] = 1;
			} 
			
			for(i = 0;i < rc.Height ;i ++){
				rooms[i*2+1, 0] = 1 ;
				rooms[i*2+1, (rc.Width-1)*2+1+1] = 1 ;
				
			} 
			
			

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
			int i,j,k,l,nn ;
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(st[0,0]);
			
			int[,] roo = new int[MAX_Y , MAX_X] ;
			nn = 0 ;
			for(j=0 ;j < MAX_Y ;j +=2 ){
				for(i=0 ;i <MAX_X ;i +=2 ){
					nn++;
					roo[j,i] = nn ;
					roo[j,i+1] = nn ;
					roo[j+1,i] = nn ;
					roo[j+1,i+1] = nn ;
					if((rd.myNext()&1) != 1){
						int axx = rd.myNext()&1 ;
						int ayy = rd.myNext()&1 ;
						roo[j+ayy,i+axx]=nn+50 ;
					}
				}
			}
			
			
			for(j  = 0; j < MAX_Y; j ++){
				for(i = 0; i < MAX_X; i ++){
					k = i*2+1 ;
					l = j*2+1 ;
					nn =roo[j,i] ;
					
					if( j != 0 && Judge(nn , roo[j-1,i] , 0) ) {
						st[(l-1), k] = (rd.myNext()&1) == 1 ? 1 : 2;
					}
					
					if( j != MAX_Y-1 && Judge(nn , roo[j+1,i] ,0 ) ) {
						st[(l+1), k] =(rd.myNext()&1) == 1 ? 1 : 2;
					}
					
					if( i != 0 && Judge(nn , roo[j,i-1] ,0  ) ) {
						st[l, (k-1)] = (rd.myNext()&1) == 1 ? 1 : 2;
					}
					
					if( i != MAX_X-1 && Judge(nn , roo[j,i+1] ,0 )  ) {
						st[l, (k+1)] = (rd.myNext()&1) == 1 ? 1 : 2;
					}
				}
			}
		}
		//排他処理(数値) (部屋数ボス情報)
		public void Numbering(int[,] stg , int mode) {
			int i,j ;
			for(i=0 ; i<MAX_Y ;i++){
				for(j= 0 ;j<MAX_X  ;j ++){
					stg[i*2+1,j*2+1]=0;
				}
			}
			
			if(mode == 99)return ;
			
			int ny , pa;
			int ksgk = 0 ;
			bool flag;
			List<int> jjyy = new List<int>();
			for(  ; ;  ){
				flag = true;  
				// Group numbers must stay below MAX_SZ rooms per group, or group = value/MAX_SZ
				// would mix groups.
				pa = ksgk * MAX_SZ + 1;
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
				jjyy.Add(pa);
				ksgk ++;
			}

			if(mode != 2)return;

			List<Point> buf = new List<Point>();
			foreach(int g in jjyy){
				for(int k=0 ;k<MAX_Y ;k++){
					for(int l=0 ;l<MAX_X ;l++){
						if(stg[k*2+1,l*2+1]==g){
							buf.Add(new Point(l,k));
							goto TTYY;
						}
					}
				}
				TTYY:
					;
			}


			for(i=0 ; i<MAX_Y ;i++){
				for(j= 0 ;j<MAX_X  ;j ++){
					stg[i*2+1,j*2+1]=0;
				}
			}

		
			ksgk = 0 ;
			foreach(Point k in buf){
				stg[k.Y*2+1,k.X*2+1] = pa = ksgk * MAX_SZ + 1;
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
				
				ksgk ++;
			}
		}

		/// <summary>
		/// Picks the boss room from the level: the low 4 bits choose one of 16 5x5 blocks, the next
		/// bits pick the cell inside it. Example: lv=21 gives wiii=5, jj=1, so x=2*5+1=11 and
		/// y=2*5+0=10.
		/// </summary>
		public Point BossPoint(int _lv){
			int[] k = {0,3,1,3,1,2,0,2,1,3,2,1,0,3,0,2} ;//x
			int[] j = {0,2,3,3,0,2,1,0,2,1,3,1,3,0,2,1} ;//y
			int d ;// y
			int wiii = _lv&15;
			int jj= _lv>>4 ;
			int bossxx = k[wiii]*5+jj%5 ;
			d= j[wiii]*5+jj/5%5 ;
			return new Point(bossxx,d);
			

		}


		//ゲートキーパー
		public void MakeGateKeeper(int[,] _st, Point bp ){
			List<int> boss_point = new List<int> ();
			if(bp.Y < MAX_Y-4 )boss_point.Add(0);
			if(bp.Y > 4 )boss_point.Add(1);
			if(bp.X < MAX_X-4 )boss_point.Add(2);
			if(bp.X > 4 )boss_point.Add(3);
			int brdY = bp.Y*2+1 ;
			int brdX = bp.X*2+1 ;
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_st[0,0]);
			int bfbf =boss_point[rd.myNext()%boss_point.Count()] ;
			int aa ,bb ;
			aa= bb = 0 ;
			switch(bfbf){
			case 0:
				aa= 0 ; 
				bb= 1 ;
				break;
				
			case 1:
				aa= 0 ; 
				bb= -1 ;
				break;	
				
			case 2:
				aa= 1 ; 
				bb= 0 ;
				break;
				
			case 3:
				aa= -1 ; 
				bb= 0 ;
				break;
				
			}
			_st[brdY-1,brdX] =1 ;
			_st[brdY+1,brdX] =1 ;
			_st[brdY,brdX+1] =1 ;
			_st[brdY,brdX-1] =1 ;
			_st[brdY+bb,brdX+aa] =2 ;
			
			brdY += bb*2 ;
			brdX += aa*2  ;
			
			if( aa == 0){
				_st[brdY,brdX+1] =1 ;
				_st[brdY,brdX-1] =1 ;
			}else{
				_st[brdY+1,brdX] =1 ;
				_st[brdY-1,brdX] =1 ;
			}
			
			_st[brdY+bb,brdX+aa] =2 ;
			
			brdY += bb*2 ;
			brdX += aa*2  ;
			
			if( aa == 0){
				_st[brdY,brdX+1] =1 ;
				_st[brdY,brdX-1] =1 ;
			}else{
				_st[brdY+1,brdX] =1 ;
				_st[brdY-1,brdX] =1 ;
			}
			
			
			
			
			_st[brdY+bb,brdX+aa] =2 ;
			
			brdY += bb*2 ;
			brdX += aa*2  ;
			
			
			if( aa == 0){
				_st[brdY,brdX+1] =1 ;
				_st[brdY,brdX-1] =1 ;
			}else{
				_st[brdY+1,brdX] =1 ;
				_st[brdY-1,brdX] =1 ;
			}
		}


		public int[,] make1st(int _lv){
			int i, j,c,e,m,r,k;
			
			// Grid is (2*MAX_Y+1) x (2*MAX_X+1): rooms sit at odd/odd indices, walls and doors at
			// odd/even or even/odd, pillars at even/even. For 20x20 rooms that is 41x41.
			int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
			
			// Cell [0,0] is never a room, door or wall position, so it carries the level number;
			// every helper seeds its Mersenne Twister from st[0,0], which makes each floor
			// reproducible from the level alone.
			st[0, 0] = _lv;
			
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_lv);
			
			Point bp = BossPoint(_lv);
			Point ppbp = BossPoint(_lv-1);//BOSSの場所

			// Level mod 13 picks the base pattern: 3 spiral tiling, 8 maze, 10 dug maze with
			// rooms, otherwise random room blocks.
			int nyr = _lv % 13 ;
			switch(nyr){
					case 3 : 
						k = rd.myNext()%3 ;
						int hja = rd.myNext()%10 ;
						Uzumaki(st,hja,new Rectangle(3+k,3+k,4+k,4+k),1 ) ;
						Tile(st,new Rectangle(3+k,3+k,5+k,5+k) );
						
						RandomOneRoom(st , MAX_X+MAX_Y);
						break; 
					case 8 : 
						k = rd.myNext()%5 ;
						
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

				// Higher levels add more overlays. Each check draws from rd, so the order of these
				// blocks sets every later random value.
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
				
				if(_lv % 10 == 5 || _lv % 10 == 6){
					if(bp.X >=2 && bp.Y >=2 && bp.X < MAX_X-2 && bp.Y < MAX_Y-2 ){
						Uzumaki(st,3, new Rectangle(bp.X-2,bp.Y-2,5,5),0);
					}else{
						MakeGateKeeper(st, bp);
					}
				}


				// Boss room gets all four walls here; doors into it come later from the fully
				// walled pass and from the set fixes.
				st[bp.Y*2+1+1,bp.X*2+1] = 1 ;
				st[bp.Y*2+1-1,bp.X*2+1] = 1 ;
				st[bp.Y*2+1,bp.X*2+1+1] = 1 ;
				st[bp.Y*2+1,bp.X*2+1-1] = 1 ;


				
				for(r=0 ;r<MAX_Y ; r++){
					
					 c = r*2+1 ;
					for(j=0 ;j<MAX_X ; j++){
						m = j*2+1 ;
						// A room walled on all four sides (bit 0 set on each) gets one door at
						// random so it is not sealed.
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
					
					st[00 , i*2+1]=1 ;
					st[ MAX_Y*2 , i*2+1 ] =1 ;
				}
				for(j=0 ;j<MAX_Y ;j ++){
					
					st[j*2+1 , 00  ] = 1;
					st[ j*2+1 , MAX_X*2 ]=1 ;
					
				}


				// Runs after all doors are in place: keeps only the first door between any two
				// open areas.
				DeleteDoor(st);




			return st;
		}
		
		
		
		


		/// <summary>
		/// Numbering mode 0 joins only through open cells, so two areas joined by a door keep
		/// separate group numbers here.
		/// </summary>
		public void DeleteDoor(int[,] stg ){
			int i, j;

			Numbering(stg,0);
			Dictionary<Point ,int> pbuf = new Dictionary<Point , int>();

			for(j=0 ;j<MAX_Y ;j++){
				for(i=0 ;i<MAX_X ;i++){
					int _j,_i ;
					if(stg[j*2+1-1 , i*2+1]==2){
						_i = Math.Min(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1-2,i*2+1]/MAX_SZ );
						_j = Math.Max(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1-2,i*2+1]/MAX_SZ );
						if(!pbuf.ContainsKey(new Point(_i,_j))) {
							pbuf.Add(new Point(_i,_j),0);
						}else{
							stg[j*2+1-1,i*2+1]=1;
						}
					}

					if(stg[j*2+1,i*2+1-1]==2){
						_i = Math.Min(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1,i*2+1-2]/MAX_SZ );
						_j = Math.Max(stg[j*2+1,i*2+1]/MAX_SZ,stg[j*2+1,i*2+1-2]/MAX_SZ );
						if(!pbuf.ContainsKey(new Point(_i,_j))) {
							pbuf.Add(new Point(_i,_j),0);
						}else{
							stg[j*2+1,i*2+1-1]=1;
						}
					}

				}
			}
		}


		public int[,] mode1(int _lv){

			int c, c11, c22, r, s, rms, rmx, basis;
			int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
			int[,] rooms = new int[MAX_Y , MAX_X ];
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_lv);
			
			st[0,0] = _lv;
			
			int level = 0 ;
			// First half of RM places up to 7x7 blocks without overlap; after 200 misses a block
			// is allowed to overlap.
			for (r = 0; r < RM/2; r ++){
				//RMの半分
				c11 = 1 + rd.myNext() % RS; //x
				c22 = 1 + rd.myNext() % RS; //y
				rms = rd.myNext() % (1 + MAX_X - c11);
				rmx = rd.myNext() % (1 + MAX_Y - c22);
				basis = 0;
				for (s = 0; s < c22; s ++){
					for (c = 0; c < c11; c ++){
						if (rooms[s + rmx, c + rms] != 0){
							basis ++;
							goto br2;
						}
					}
				}
			br2:
				if(basis != 0){
					level ++;
					if (level < 200){
						continue;
					}
					level = 0;
				}
				for (s = 0; s < c22; s ++){
					for (c = 0; c < c11; c ++){
						rooms[s + rmx, c + rms] = r + 1;
					}
				}
			}
			
			
			for ( ; r < RM; r ++){
				c11 = 1 + rd.myNext() % (RS - 1);
				c22 = 1 + rd.myNext() % (RS - 1);
				rms = rd.myNext() % ( 1 + MAX_X - c11 );
				rmx = rd.myNext() % (  1 + MAX_Y - c22 );

				for (s = 0; s < c22; s ++){
					for (c = 0; c < c11; c ++){
						rooms[s + rmx, c + rms] = r + 1;
					}
				}
			}
			
			int c13 = 3 + rd.myNext() % 3;
			
			//ボス部屋の生成
			for (r = 0; r < c13; r ++){
				c11 = MAX_X / 2 * 3 + rd.myNext() % RS;
				c22 = MAX_Y / 2 * 3 + rd.myNext() % RS;
				c11 %= MAX_X;
				c22 %= MAX_Y;
				
				rms = rd.myNext() % (1 + MAX_X - c11);
				rmx = rd.myNext() % (1 + MAX_Y - c22);
				
				if ((r&1)==1){
					c11=1;
					rms=rd.myNext()%3*c13;
					rms%=MAX_X ;
				}else{
					c22=1;
					rmx=rd.myNext()%3*c13;
					rmx%=MAX_Y ;
				}
				for (s = 0; s < c22; s ++){
					for (c = 0; c < c11; c ++){
						rooms[s + rmx, c + rms] = RM;
					}
				}
			}
			
			for (c = 0; c < MAX_Y; c++){
				for (r = 0; r < MAX_X; r++){
					
					if (r != 0 ) {
						if(rooms[c, r] != rooms[c, r - 1]){
							// Walls between different block ids; each side uses a different 1-in-8
							// match, so about 1 in 8 becomes a door.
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
		/// Digging maze: conns holds wall bits 1 up, 2 down, 4 left, 8 right, and a bit is cleared
		/// as a path is dug. Three square rooms are reserved with negative ids before digging.
		/// </summary>
		public int[,] mode2(int _sd) {
			
			//穴掘り法
			int[,] rooms = new int[MAX_Y, MAX_X];
			int[,] conns = new int[MAX_Y, MAX_X];
			int[,] st = new int[MAX_Y * 2 + 1, MAX_X * 2 + 1];
			
			
			
			MersenneTwisterRandom.MersenneTwister rd = new MersenneTwisterRandom.MersenneTwister(_sd);
			
			
			st[0,0] = _sd;
			
			int h1, h2, c, e, bhb, w, r;
			for (e = 0; e < MAX_Y; e ++){
				for (c = 0; c < MAX_X; c ++){
					conns[e, c] = 15;
				}
			}
			
			List<Tuple<int,int,int> > hj = new List<Tuple<int, int, int>>();

			
			bhb = 3;
			rooms[0, 0] = 1;
			c = 0;
			while (c < bhb){
				w = rd.myNext() % 3 + 3;
				e = rd.myNext() % (MAX_X - w);
				h1 = rd.myNext() % (MAX_Y - w);
				bool bak = false ;
				
				for (r = h1; r < h1 + w; r ++){
					for (h2 = e; h2 < e + w; h2 ++){
						if (rooms[r, h2] != 0){
							bak=true ;
							break;
						}
					}
					if(bak)break ;
				}
				if(!bak){
					hj.Add(new Tuple<int ,int ,int>(w ,e ,h1));
					c++ ;
					for (r = h1; r < h1 + w; r ++){
						for (h2 = e; h2 < e + w; h2 ++){
							rooms[r, h2] = c * -1;
						}
					}
				}
			}
			
			
			
			while (mode2_find(rooms, conns , rd) != 0);
			
			foreach(var itt in hj ){
				w = itt.Item1;
				e = itt.Item2 ;
				h1 = itt.Item3 ;
				bhb = rooms[ h1, e];
				int dd;
				bool cc = true ;
				int numeraik = 1 ;
				
				dd = rd.myNext() & 3;
				switch(dd){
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
				while(cc){
					rooms[h1, e] = numeraik++ ;
					switch(dd){
					case 0 : 
						if(e != MAX_X && rooms[h1, e+1] == bhb){
							conns[h1, e] ^= 8 ;
							e++ ;
							conns[h1, e] ^= 4 ;
						}else if(rooms[h1+1, e] == bhb){
							dd++ ;
						}else{
							cc = false ;
						}
						break;
					case 1:
						if(h1 != MAX_Y && rooms[h1+1, e] == bhb){
							conns[h1, e] ^= 2 ;
							h1++ ;
							conns[h1, e] ^= 1 ;
						}else if(rooms[h1, e-1] == bhb){
							dd++ ;
						}else{
							cc = false ;
						}
						break;
					case 2:
						if(e != 0 && rooms[h1, e-1] == bhb){
							conns[h1, e] ^= 4 ;
							e-- ;
							conns[h1, e] ^= 8 ;
						}else if(rooms[h1-1, e] == bhb){
							dd++ ;
						}else{
							cc = false ;
						}
						break;
					case 3:
						if(h1 != 0 && rooms[h1-1, e] == bhb){
							conns[h1, e] ^= 1 ;
							h1-- ;
							conns[h1, e] ^= 2 ;
						}else if(rooms[h1, e+1] == bhb){
							dd++ ;
						}else{
							cc = false ;
						}
						break;
					default :
						break;
					}
					dd &= 3 ;
				}
				
			}
			
			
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
		/// Digs one step from any dug cell into an unused one and returns the number of candidates;
		/// 0 means the grid is full.
		/// </summary>
		int mode2_find(int[,] rooms , int[,] conns , MersenneTwisterRandom.MersenneTwister rd) {
			List<Tuple<int,int,int> > aa = new List<Tuple<int, int, int>>();
			int cc,dd;
	
			
			for(int eee= 0 ; eee<MAX_X ;eee++){
				for(int ccc= 0 ;ccc<MAX_X ;ccc++){
					if(rooms[eee,ccc]>0){
						cc = ccc;
						dd = eee ;
						if( dd!=0  && rooms[dd-1,cc]==0){
							aa.Add(new Tuple<int, int, int>(cc,dd,1));
						}	
						if( dd!=MAX_Y-1  && rooms[dd+1,cc]==0){
							aa.Add(new Tuple<int, int, int>(cc,dd,2));
						}	
						if( cc!=0  && rooms[dd,cc-1]==0){
							aa.Add(new Tuple<int, int, int>(cc,dd,4));
						}	
						if( cc!=MAX_X-1  && rooms[dd,cc+1]==0){
							aa.Add(new Tuple<int, int, int>(cc,dd,8));
						}	

					}
					
				}
			}
			if(aa.Count() == 0){
				return 0;
			}
			cc = rd.myNext()%aa.Count() ;
			switch(aa[cc].Item3 ){
				case 1 :
					rooms[aa[cc].Item2-1,aa[cc].Item1] = rooms[aa[cc].Item2,aa[cc].Item1]+1 ;
					conns[aa[cc].Item2,aa[cc].Item1]^=1 ;
					conns[aa[cc].Item2-1,aa[cc].Item1]^=2 ;
					break;
				case 2 :
					rooms[aa[cc].Item2+1,aa[cc].Item1] = rooms[aa[cc].Item2,aa[cc].Item1]+1 ;
					conns[aa[cc].Item2,aa[cc].Item1]^=2 ;
					conns[aa[cc].Item2+1,aa[cc].Item1]^=1 ;
					break;
				case 4 :
					rooms[aa[cc].Item2,aa[cc].Item1-1] = rooms[aa[cc].Item2,aa[cc].Item1]+1 ;
					conns[aa[cc].Item2,aa[cc].Item1]^=4 ;
					conns[aa[cc].Item2,aa[cc].Item1-1]^=8 ;
					break;
				case 8 :
					rooms[aa[cc].Item2,aa[cc].Item1+1] = rooms[aa[cc].Item2,aa[cc].Item1]+1 ;
					conns[aa[cc].Item2,aa[cc].Item1]^=8 ;
					conns[aa[cc].Item2,aa[cc].Item1+1]^=4 ;
					break;
				default : 
					break;
			}
			return aa.Count() ;
		}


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




			int cc,dd,ee,ff,gg,hh,kk;
			int amari = 0 ;
			for(cc=0 ; cc<RM/2;){
				ee = 1 + rd.myNext()%RS ; 
				ff = 1 + rd.myNext()%RS ;
				gg = rd.myNext()%(1+MAX_X-ee) ;
				hh = rd.myNext()%(1+MAX_Y-ff) ;
				kk = 0 ;
				for(dd= 0 ; dd<ff ;dd ++ ){
					for(j= 0 ;j<ee ;j++ ){
						if(rooms[dd+hh,j+gg]!=0 ){
							kk++;
							goto mokubarabasakiri;
						}
					}
				}
				
				mokubarabasakiri : 
				if(kk != 0){
					amari++ ;
					if(amari < 200){
						continue ;
					}
					amari=0 ;
				}

                for(dd =0 ; dd<ff ; dd ++){
					for(j= 0 ; j<ee; j ++){
						rooms[dd+hh,j+gg] = cc+1 ;
					}
				}

				List<Point> pusu = new List<Point>();

				for(j= 0 ;j<ee;j ++){
					mzs[hh*2 , (j+gg)*2+1]  = 1 ;
					Point ppf = new Point((j+gg)*2+1, hh*2);
					if(ppf.Y!=0){
						pusu.Add(ppf);
					}
					mzs[(hh+ff)*2 , (j+gg)*2+1]  = 1 ;
					
					ppf = new Point((j+gg)*2+1, (hh+ff)*2);
					if(ppf.Y!=MAX_Y*2){
						pusu.Add(ppf);
					}
						
				}
				for(j= 0 ;j<ff;j ++){
					mzs[(j+hh)*2+1 , gg*2  ]  = 1 ;
					Point ppg= new Point(gg*2 , (j+hh)*2+1);
					if(ppg.X!=0){
						pusu.Add(ppg);
					}

					mzs[(j+hh)*2+1 , (gg+ee-1)*2+2  ]  = 1 ;
					
					ppg= new Point((gg+ee-1)*2+2 , (j+hh)*2+1);
					if(ppg.X!=MAX_X*2){
						pusu.Add(ppg);
					}
					
				}

				// Integer division happens first, so this is pusu.Count/4 rounded down.
				int num_re =(int)Math.Floor(0.8+pusu.Count /4 ) ;

				// Needs at least num_re different door candidates or the loop never ends.
				for(kk=0 ;kk<num_re ; ){
					int uis = rd.myNext()% pusu.Count ;
					if(mzs[pusu[uis].Y,pusu[uis].X]!=2){
						mzs[pusu[uis].Y,pusu[uis].X] = 2 ;
						kk++ ;
					}
				}
				
				cc++;
				amari=0;
			}



		
			
			return mzs;
		}
		
	}
}
