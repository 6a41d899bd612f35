/*
 * Holds the player's character record and its persistence. CStatus derives a new character's
 * birthday, race, stats, gender and money from an MD5 of the name, so the same name always gives
 * the same character. It also applies random gains on level-up and formats text summaries. CRace
 * is a lazily created singleton that picks a race from a weighted table. SaveManager keeps the
 * current record in the static sd and writes it as JSON next to the application base directory.
 * JsonUtility does not serialize dictionaries, so the visited-map dictionary is flattened into
 * _floor_inf before saving and rebuilt from it on load.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

//ステータス構造体
[System.Serializable]
public class CStatus
{
    public int _lv;//レベル
    public long _exp;//経験値
    public string _name;//名前
    public string _job;//職業
    public int _hp;//体力
    public int _mp;//魔力
    public int _pp;//腕力
    public int _dp;//防御
    public int _ip;//知恵
    public int _sp;//精神
    public int _lp;//運
    public int _cp;//業
    public int _dx;//器用
    public int _month;//誕生日m
    public int _day;//誕生日d
    public string _se;//性別
    public string _rs;//種族
    public int _cur_hp;//現在HP
    public int _cur_mp;//現在MP
    public long _money;//マネー
    //以下はゲーム仕様によって変えてください
    public long _status;
    public int[] _bug;
    public int _f;     //階数
    public int _x;      //X座標
    public int _y;      //Y座標
    /// <summary>
    /// The key is a floor number; the value is one int per column, where bit y is set once square
    /// (x, y) has been visited.
    /// </summary>
    public Dictionary<int, int[]> _floor_inf_dic; //どこで地図を見たか
    /// <summary>
    /// A flat copy of _floor_inf_dic: each floor key followed by its mask values. CalcuCS fills it
    /// and SaveManager.load reads it back.
    /// </summary>
    public List<int> _floor_inf;                    //保存用。

    public int[] _item_inf;
    public int[] _mons_inf;

    public long _hosu;  //方数
    public long _sent;  //先制回数
    public long _sent2; //先制回数(敵)
    public long _kill;  //撃破数
    public long _kill2; //撃退数
    public long _run;   //逃走数
    public long _dan;   //断念数
    public long _max_one_hosu;  //１戦闘当たりの最大方数

    /// <summary>
    /// Holds the CalcuCS result taken by MakeCS; load recomputes the value and compares it with
    /// this one.
    /// </summary>
    public int _check_sum;

    /// <summary>
    /// Overwritten on every CalcuCS call with an XOR of three intermediate values.
    /// </summary>
    public int _check_xor;

    /// <summary>
    /// Lowercase hex of the name hash, two characters per byte.
    /// </summary>
    public string _md5;

    public string toStr()
    {
        return "名前: " + _name + "\r\n" +
            "---------------------------------------------------\r\n" +
            "種族: " + _rs + " 性別: " + _se + "\r\n" +
            "誕生日: " + _month.ToString().PadLeft(2, '0') + "/" + _day.ToString().PadLeft(2, '0') + "\r\n" +
            "　体力: " + _hp.ToString().PadLeft(3, ' ') + "    　魔力: " + _mp.ToString().PadLeft(3, ' ') + "\r\n" +
            "　腕力: " + _pp.ToString().PadLeft(3, ' ') + "    　防御: " + _dp.ToString().PadLeft(3, ' ') + "    　器用: " + _dx.ToString().PadLeft(3, ' ') + "\r\n" +
            "　知恵: " + _ip.ToString().PadLeft(3, ' ') + "    　精神: " + _sp.ToString().PadLeft(3, ' ') + "\r\n" +
            "　運値: " + _lp.ToString().PadLeft(3, ' ') + "    　業値: " + _cp.ToString().PadLeft(3, ' ') + "\r\n" +
            "マネー: " + _money.ToString() + "\r\n";
    }

    /// <summary>
    /// Floor 0 is shown as the town; any other floor is shown with the x, y coordinates.
    /// </summary>
    public string toStr2()
    {
        string pos = "現在位置: ";
        if (_f == 0)
            pos += "城下町";
        else
            pos += "地下 " + _f.ToString() + " 階" + " (" + _x.ToString() + ", " + _y.ToString() + ")";

        return "名前: " + _name + "\r\n" +
            "---------------------------------------------------\r\n" +
            "種族: " + _rs + " 性別: " + _se + "\r\n" +
            "職業: " + _job + "\r\n" +
            "レベル: " + _lv.ToString().PadLeft(3, ' ') + "  " + "経験値: " + _exp.ToString() + "\r\n" +
            "　体力: " + _hp.ToString().PadLeft(3, ' ') + " / " + _hp.ToString().PadLeft(3, ' ') + "\r\n" +
            "　魔力: " + _mp.ToString().PadLeft(3, ' ') + " / " + _mp.ToString().PadLeft(3, ' ') + "\r\n" +
            "マネー: " + _money.ToString() + "\r\n"+pos;
    }

    /// <summary>
    /// Produces the same text as toStr.
    /// </summary>
    public string toStr3()
    {
        return "名前: " + _name + "\r\n" +
            "---------------------------------------------------\r\n" +
            "種族: " + _rs + " 性別: " + _se + "\r\n" +
            "誕生日: " + _month.ToString().PadLeft(2, '0') + "/" + _day.ToString().PadLeft(2, '0') + "\r\n" +
            "　体力: " + _hp.ToString().PadLeft(3, ' ') + "    　魔力: " + _mp.ToString().PadLeft(3, ' ') + "\r\n" +
            "　腕力: " + _pp.ToString().PadLeft(3, ' ') + "    　防御: " + _dp.ToString().PadLeft(3, ' ') + "    　器用: " + _dx.ToString().PadLeft(3, ' ') + "\r\n" +
            "　知恵: " + _ip.ToString().PadLeft(3, ' ') + "    　精神: " + _sp.ToString().PadLeft(3, ' ') + "\r\n" +
            "　運値: " + _lp.ToString().PadLeft(3, ' ') + "    　業値: " + _cp.ToString().PadLeft(3, ' ') + "\r\n" +
            "マネー: " + _money.ToString() + "\r\n";
    }

    /// <summary>
    /// Returns the largest floor key in the visited map, or 0 when no floor has been logged.
    /// </summary>
    public int getDeep()
    {
        int ret = 0;
        foreach (KeyValuePair<int, int[]> pair in this._floor_inf_dic)
        {
            if (pair.Key > ret) ret = pair.Key;
        }
        return ret;
    }

     /// <summary>
     /// Every derived value below comes from the MD5 of the name plus a fixed suffix, so results
     /// depend only on the name.
     /// </summary>
     public void Create(string _nm)
    {
        _name = _nm;
        _exp = 0;
        _lv = 1;

        string text = _name + "固定文字列";
        byte[] srcBuffer = System.Text.Encoding.UTF8.GetBytes(text);
        byte[] hashVal = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(srcBuffer);
        _md5 = "";
        foreach (byte b in hashVal)
        {
            _md5 += b.ToString("x2");
        }

        // ix2 is hashVal[0]*8 plus the low 3 bits of hashVal[1], giving 0-2047, then reduced mod
        // 1461. Only 1460 gives Feb 29. Otherwise, with ix2 = 0, day = 117; subtracting 31, 28 and
        // 31 leaves 27, which is below 30, so the result is month 4, day 28.
        int[] m = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        long wk;
        int ix2 = hashVal[0];
        ix2 = ix2 << 3;
        wk = hashVal[1];
        wk = wk & 7;
        ix2 += (int)wk;
        ix2 = ix2 % 1461;
        if (ix2 == 1460)
        {
            _month = 2;
            _day = 29;
        }
        else
        {
            _day = (ix2 + 117) % 365;
            _month = 1;
            foreach (int mm in m)
            {
                if (_day < mm) break;
                _month++;
                _day -= mm;
            }
            _day++;
        }

        // Packs the first four hash bytes big-endian into 0..2^32-1 for the race roll.
        wk = hashVal[0];
        wk = wk << 8;
        wk = wk + hashVal[1];
        wk = wk << 8;
        wk = wk + hashVal[2];
        wk = wk << 8;
        wk = wk + hashVal[3];

        CRace cr = CRace.Instance;
        // Names of one or two characters skip the table and always get the first race string.
        if (_name.Length > 2)
            _rs = cr.CulcRace(wk);
        else
            _rs = "人間           ";

        

        int[] ini = { 149, 59, 204, 78, 137, 149, 245, 216, 210, 156, 101, 140, 79, 167, 108, 128 };

        // Each stat byte is offset by the table entry mod 256. For example, a hash byte of 10 with
        // an entry of 78 gives 10 + 178 = 188.
        int wk2 = hashVal[3];
        wk2 += 255 - ini[3] + 1;
        wk2 = wk2 & 255;
        // Calculation with (16, 10, 10) yields int(100/(s+1) + 16) + s%5. Seed 0 gives 116, seed
        // 188 gives 16 + 3 = 19, and seed 255 gives 16, so most seeds land just above 16.
        _hp = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[4];
        wk2 += 255 - ini[4] + 1;
        wk2 = wk2 & 255;
        _mp = Calculation(16, 10, 10, wk2);

        wk2 = hashVal[5];
        wk2 += 255 - ini[5] + 1;
        wk2 = wk2 & 255;
        _pp = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[6];
        wk2 += 255 - ini[6] + 1;
        wk2 = wk2 & 255;
        _dp = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[7];
        wk2 += 255 - ini[7] + 1;
        wk2 = wk2 & 255;
        _ip = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[8];
        wk2 += 255 - ini[8] + 1;
        wk2 = wk2 & 255;
        _sp = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[9];
        wk2 += 255 - ini[9] + 1;
        wk2 = wk2 & 255;
        _lp = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[10];
        wk2 += 255 - ini[10] + 1;
        wk2 = wk2 & 255;
        _cp = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[11];
        wk2 += 255 - ini[11] + 1;
        wk2 = wk2 & 255;
        _dx = Calculation(16, 10, 10, wk2);
        wk2 = hashVal[12];
        wk2 += 255 - ini[12] + 1;
        wk2 = wk2 & 255;
        // A byte of 0 gives その他, 1-49 gives 女性, and 50 or more gives 男性. The name-suffix checks
        // then override this, and the ♂/雄 check runs last.
        if (wk2 == 0) _se = "その他";
        else if (wk2 < 50) _se = "女性";
        else _se = "男性";
        if (_name.EndsWith("子") || _name.EndsWith("♀")) { _se = "女性"; }
        if (_name.EndsWith("♂") || _name.EndsWith("雄")) { _se = "男性"; }
        wk2 = hashVal[13];
        wk2 += 255 - ini[13] + 1;
        wk2 = wk2 & 255;
        // Seed 188 gives 19*7 + 188 = 321.
        _money = Calculation(16, 10, 10, wk2)*7 + wk2;

        // A new character starts in the town at (0, 0).
        _f = 0;
        _x = 0;
        _y = 0;
    }

    /// <summary>
    /// Resets experience to 0 and raises the level by one. HP grows by 3-9 and MP by 1-3, since
    /// Range's integer upper bound is exclusive. The returned text lists each value before and
    /// after the change.
    /// </summary>
    public string LevelUp()
    {
        this._exp = 0;
        int wk = UnityEngine.Random.Range(3, 10);
        int wk2 = UnityEngine.Random.Range(1, 4);
        string rt = "- - - - - - - - - - - - - - - - - -\n";
        rt += "レベルアップしました!!\n";
        rt += "レベル: " + this._lv.ToString() + " → ";
        this._lv++;
        rt += this._lv.ToString() + "\n";
        rt += "体力: " + this._hp.ToString() + " → ";
        this._hp += wk;
        rt += this._hp.ToString() + "\n";
        rt += "魔力: " + this._mp.ToString() + " → ";
        this._mp += wk2;
        rt += this._mp.ToString() + "\n";
        // wk1 is 0-126, and bits 0-5 each grant +1 to one stat. For example, 5 (binary 101) raises
        // 腕力 and 器用.
        int wk1 = UnityEngine.Random.Range(0, 127);
        if ((wk1 & 1) == 1) { rt += "腕力+1 "; this._pp += 1; }
        int wk11 = wk1 >> 1;
        if ((wk11 & 1) == 1) { rt += "防御+1 "; this._dp += 1; }
        int wk12 = wk11 >> 1;
        if ((wk12 & 1) == 1) { rt += "器用+1 "; this._dx += 1; }
        int wk13 = wk12 >> 1;
        if ((wk13 & 1) == 1) { rt += "知力+1 "; this._ip += 1; }
        int wk14 = wk13 >> 1;
        if ((wk14 & 1) == 1) { rt += "精神+1 "; this._sp += 1; }
        if (((wk14 >> 1) & 1) == 1) { rt += "業値+1 "; this._cp += 1; }
        // Range(1, 3) returns 1 or 2, so luck rises by 0 or 1.
        this._lp += 2 - UnityEngine.Random.Range(1, 3);
        return rt + "\r\n";
    }

    /// <summary>
    /// Large seeds make the division term vanish, leaving roughly _base + _seed % 5.
    /// </summary>
    public int Calculation(double _base, double _coefficient, double _constant, int _seed)
    {
        return ((int)(_constant / (_seed + 1) * _coefficient + _base) + _seed % 5);
    }

    Dictionary<string, int> race_tbl = new Dictionary<string, int>();

    /// <summary>
    /// Creates the empty visited-map dictionary so getDeep, CalcuCS and the dungeon logging can use
    /// it before Create.
    /// </summary>
    public CStatus()
    {
        _exp = 0;
        _money = 21;
        _lv = 1;
        _hp = 11;
        _mp = 12;
        _name = "test";
        _job = "無職";
        _floor_inf_dic = new Dictionary<int, int[]>();
    }
    
    /// <summary>
    /// チェックサムを作る
    /// </summary>
    public void MakeCS()
    {
        // save calls this before serializing, which also refreshes _floor_inf, the form that gets
        // written.
        _check_sum = CalcuCS();
    }

    /// <summary>
    /// チェックサムを計算する
    /// </summary>
    /// <returns></returns>
    public int CalcuCS()
    {
        // Packs the fields in base-100 steps into an int; the arithmetic wraps on overflow in C#'s
        // default unchecked context. _check_xor collects the value after each group, and the map
        // data is folded in with multiplications by 13.
        this._check_xor = 0;
        int x = this._lv;
        x *= 100;
        x += (int)this._exp;
        x *= 100;
        x += this._hp;
        x *= 100;
        x += this._pp;
        x *= 100;
        this._check_xor ^= x;

        x += _dp;
        x *= 100;
        x += _ip;
        x *= 100;
        x += _sp;
        x *= 100;
        this._check_xor ^= x;

        x += _lp;
        x *= 100;
        x += _cp;
        x *= 100;
        x += _mp;

        // Rebuilding _floor_inf here is a side effect that save relies on: key, then its masks,
        // for each floor.
        this._floor_inf = new List<int>();
        foreach (KeyValuePair<int, int[]> pair in this._floor_inf_dic)
        {
            this._floor_inf.Add(pair.Key);
            x *= 13;
            x += pair.Key;
            foreach (int y in pair.Value)
            {
                x *= 13;
                x += y;
                this._floor_inf.Add(y);
            }
        }

        this._check_xor ^= x;
        // The returned checksum is the mixed value divided by 7, truncated toward zero.
        return x / 7;
    }
}

class CRace
{

    /// <summary>
    /// Maps each race name, padded to a fixed width, to its weight; ttl is the sum of all weights.
    /// </summary>
    Dictionary<string, int> race_tbl;
    int ttl;

    private CRace()
    {
        if (this.ttl != 0) return;

        this.race_tbl = new Dictionary<string, int>();
        this.race_tbl.Add("人間           ", 950);
        this.race_tbl.Add("エルフ         ", 575);
        this.race_tbl.Add("ドワーフ       ", 355);
        this.race_tbl.Add("ノーム         ", 250);
        this.race_tbl.Add("狼男           ", 186);
        this.race_tbl.Add("リザードマン   ", 175);
        this.race_tbl.Add("半魚人         ", 164);
        this.race_tbl.Add("人魚           ", 153);
        this.race_tbl.Add("鼠男           ", 132);
        this.race_tbl.Add("鬼             ", 121);
        this.race_tbl.Add("天狗           ", 100);
        this.race_tbl.Add("ミノタウロス   ", 69);
        this.race_tbl.Add("ケンタウロス   ", 67);
        this.race_tbl.Add("人虎           ", 66);
        this.race_tbl.Add("龍人           ", 61);
        this.race_tbl.Add("ハーピー       ", 57);
        this.race_tbl.Add("セイレーン     ", 55);
        this.race_tbl.Add("ゴルゴーン     ", 50);
        this.race_tbl.Add("ダークエルフ   ", 41);
        this.race_tbl.Add("麒麟児         ", 31);
        this.race_tbl.Add("猩々           ", 25);
        this.race_tbl.Add("ゴリラ         ", 23);
        this.race_tbl.Add("シルフ　　　   ", 20);
        this.race_tbl.Add("ウンディーネ　 ", 16);
        this.race_tbl.Add("巨人           ", 15);
        this.race_tbl.Add("吸血鬼         ", 11);
        this.race_tbl.Add("地底人         ", 10);
        this.race_tbl.Add("益荒男         ", 4);
        this.race_tbl.Add("チーター       ", 2);
        this.race_tbl.Add("神             ", 1);

        this.ttl = 0;
        // The weights sum to 3785.
        foreach (KeyValuePair<string, int> pair in this.race_tbl)
        {
            this.ttl += pair.Value;
        }
    }

    public string CulcRace(long seed)
    {
        // The constant is taken modulo ttl, so the value is non-negative after the offset. The
        // table is walked cumulatively, so each race's weight sets its share of the results.
        seed += this.ttl - 2503724110 % this.ttl - 1;
        seed %= this.ttl;
        // For example, a reduced seed of 960 is not below 950, so 950 is subtracted; the remaining
        // 10 is below 575 and selects the second entry.
        foreach (KeyValuePair<string, int> pair in this.race_tbl)
        {
            if (seed < pair.Value) return pair.Key;
            seed -= pair.Value;
        }
        return "---";
    }


    private static CRace singleInstance = null;

    /// <summary>
    /// Both this method and Instance create the single instance on first use and return it
    /// afterwards.
    /// </summary>
    public static CRace GetInstance()
    {
        if (null == singleInstance)
        {
            singleInstance = new CRace();
        }

        return singleInstance;
    }

    public static CRace Instance
    {
        get
        {
            //まだインスタンスが生成されていなければ
            if (null == singleInstance)
            {
                // インスタンスを生成
                singleInstance = new CRace();
            }
            return singleInstance;
        }
    }
}

public static class SaveManager
{
    /// <summary>
    /// The current record, shared by every caller. GotoTown sets it, and a successful load replaces
    /// it.
    /// </summary>
    public static CStatus sd;
    /// <summary>
    /// Appended to the character name: name "abc" gives "abc.wz.json" in the base directory.
    /// </summary>
    static string SAVE_FILE_PATH = ".wz.json";

    /// <summary>
    /// Overwrites any earlier file for the name. Exceptions from the writer are not caught here.
    /// </summary>
    public static void save(string _nm = "")
    {
        sd.MakeCS();
        string jsonstr = JsonUtility.ToJson(sd);
        StreamWriter writer;
        writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "/" + _nm + SAVE_FILE_PATH, false);
        writer.WriteLine(jsonstr);
        writer.Flush();
        writer.Close();
    }

    /// <summary>
    /// Any exception is logged and not rethrown. A failure before FromJson leaves sd unchanged.
    /// </summary>
    public static void load(string _nm = "")
    {
        try
        {

            FileInfo fi = new FileInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\') + "/" + _nm + SAVE_FILE_PATH);
            StreamReader sr = new StreamReader(fi.OpenRead());
            string datareadstr = sr.ReadToEnd();
            sr.Close();
            sd = JsonUtility.FromJson<CStatus>(datareadstr);

            // Rebuilds the dictionary only when every entry is 1 key plus 20 masks; any other
            // length, or none, leaves _floor_inf_dic as JsonUtility left it.
            if (sd._floor_inf.Count != 0 && (sd._floor_inf.Count % (20 + 1)) == 0)
            {
                // Each block of 21 ints becomes one floor entry holding 20 masks, so a count of 42
                // yields two floors.
                sd._floor_inf_dic = new Dictionary<int, int[]>();
                int ix = 0;
                do
                {
                    int key = sd._floor_inf[ix++];
                    int[] val = new int[20];
                    for (int ix2 = 0; ix2 < 20; ix2++)
                    {
                        val[ix2] = sd._floor_inf[ix++];
                    }
                    sd._floor_inf_dic.Add(key, val);
                } while (ix != sd._floor_inf.Count);
            }
            // A mismatch is only logged; the loaded record is kept. CalcuCS also rebuilds
            // _floor_inf from the dictionary.
            if (sd._check_sum != sd.CalcuCS())
            {
                Debug.Log("check sum error!!!");
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log(ex.Message);
        }
        return;
    }
}
