/*
 * Checks that CStatus creation depends only on the name, plus its display text, deepest floor and
 * level-up, and the save and load done by SaveManager through the file at SavePath. Logged swaps
 * Console.Out so that what Debug.Log prints to the console, such as the checksum error, can be
 * asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StatusTests
{
    static CStatus Create(string name)
    {
        CStatus s = new CStatus();
        s.Create(name);
        return s;
    }

    //標準出力 (Debug.Log) を受け取りながら実行する
    public static string Logged(Action a)
    {
        // stdout is put back in finally, so a throwing action does not leave later output
        // captured.
        StringWriter sw = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(sw);
        try { a(); } finally { Console.SetOut(stdout); }
        return sw.ToString();
    }

    [Fact]
    public void SameNameGivesSameCharacter()
    {
        Assert.Equal(Create("アリス").toStr(), Create("アリス").toStr());
        Assert.NotEqual(Create("アリス").toStr(), Create("アリサ").toStr());
    }

    [Theory]
    [InlineData("花子", "女性")]   //ハッシュでは男性
    [InlineData("武雄", "男性")]   //ハッシュでは女性
    public void NameSuffixSetsSex(string name, string se)
    {
        Assert.Equal(se, Create(name)._se);
    }

    [Fact]
    public void RaceFollowsTheTableWeights()
    {
        Assert.Equal("人間           ", Create("太郎")._rs);          //2文字以下は人間 (重みではエルフ)
        Assert.Equal("リザードマン   ", Create("アリス")._rs);   //種族の種 1417575428 は 2503724110 未満
    }

    [Fact]
    public void StatusShowsTownOrFloorAndPosition()
    {
        CStatus s = Create("アリス");
        Assert.EndsWith("現在位置: 城下町", s.toStr2());
        s._f = 3;
        s._x = 4;
        s._y = 5;
        Assert.EndsWith("現在位置: 地下 3 階 (4, 5)", s.toStr2());
    }

    [Fact]
    public void DeepestFloorOfTheLog()
    {
        CStatus s = new CStatus();
        // An empty log gives 0.
        Assert.Equal(0, s.getDeep());
        s._floor_inf_dic.Add(3, new int[20]);
        s._floor_inf_dic.Add(7, new int[20]);
        s._floor_inf_dic.Add(5, new int[20]);
        // The largest key counts, not the last one added: keys 3, 7, 5 give 7.
        Assert.Equal(7, s.getDeep());
    }

    [Fact]
    public void LevelUpRaisesLevelHpAndMp()
    {
        CStatus s = Create("アリス");
        int hp = s._hp, mp = s._mp;
        // 50 experience is enough for one level: lv goes 1 to 2 and exp returns to 0, with hp
        // gaining 3 to 9 and mp 1 to 3.
        s._exp = 50;
        string text = s.LevelUp();
        Assert.Equal(2, s._lv);
        Assert.Equal(0, s._exp);
        Assert.InRange(s._hp - hp, 3, 9);
        Assert.InRange(s._mp - mp, 1, 3);
        Assert.Contains("レベル: 1 → 2\n体力: " + hp + " → " + s._hp + "\n魔力: " + mp + " → " + s._mp, text);
    }

    public static string SavePath(string name)
    {
        // The save file lies next to the test binaries as NAME.wz.json.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".wz.json");
    }

    [Fact]
    public void SaveAndLoadRoundTrip()
    {
        CStatus s = Create("セーブ確認");
        s._f = 2;
        s._floor_inf_dic.Add(1, new int[20]);
        s._floor_inf_dic.Add(2, new int[20]);
        // Set bits on two floors check that the log survives the file. 1 << 19 | 1 marks rows 0
        // and 19 of column 19.
        s._floor_inf_dic[1][3] = 1 << 4;
        s._floor_inf_dic[2][19] = 1 << 19 | 1;
        try
        {
            SaveManager.sd = s;
            SaveManager.save(s._name);
            SaveManager.sd = null;
            string log = Logged(() => SaveManager.load(s._name));
            Assert.DoesNotContain("check sum error!!!", log);
            // The JSON compares public fields but leaves dictionaries out, so the log is compared
            // on its own.
            Assert.Equal(JsonUtility.ToJson(s), JsonUtility.ToJson(SaveManager.sd));
            Assert.Equal(s._floor_inf_dic, SaveManager.sd._floor_inf_dic);
        }
        finally
        {
            File.Delete(SavePath(s._name));
        }
    }

    [Fact]
    public void ChangedSaveLoadsWithLoggedErrorAndMissingSaveThrowsNothing()
    {
        CStatus s = Create("改ざん確認");
        s._floor_inf_dic.Add(1, new int[20]);
        try
        {
            SaveManager.sd = s;
            SaveManager.save(s._name);
            // The hp in the file is changed without matching the checksum.
            File.WriteAllText(SavePath(s._name), File.ReadAllText(SavePath(s._name)).Replace("\"_hp\":" + s._hp, "\"_hp\":999"));
            string log = Logged(() => SaveManager.load(s._name));
            Assert.Contains("check sum error!!!", log);
            // The load logs the error but keeps the changed value.
            Assert.Equal(999, SaveManager.sd._hp);
        }
        finally
        {
            File.Delete(SavePath(s._name));
        }
        // A name with no save loads without an exception.
        Assert.Null(Record.Exception(() => SaveManager.load("存在しない名前")));
    }
}
