/*
 * A yes/no dialog whose mode picks both the message that Update writes and what Yes does. Yes in
 * mode 1 or 3 tears down the current floor with ResetReset, moves the level by one and logs the
 * new floor, and in mode 4 it opens the camp. Both buttons end in No, which hides the dialog,
 * clears the player's coroutineBool and asks the status window to refresh after the move.
 */
using UnityEngine;
using UnityEngine.UI;

public class YesNoDialog : MonoBehaviour
{
    public int mode = 0;    //1-上の階へ, 2-ゲート(戻される), 3-下の階へ, 4-迷宮の入り口(キャンプ)

    public DispMaze mkMazeScript;
    public mvHuman mvHumanScript;
    public stsWndCtrl stsWndCtrlScript;
    public Text msgText;

    // Update is called once per frame
    void Update()
    {
        // Mode 0 leaves the previous text in place.
        switch (mode)
        {
            case 1:
                msgText.text = "上の階へ戻りますか？";
                break;
            case 2:
                msgText.text = "レベルが足りないため、ゲートを通れません。";
                break;
            case 3:
                msgText.text = "下の階へ進みますか？";
                break;
            case 4:
                msgText.text = "キャンプを開きますか？";
                break;
        }
    }

    //「はい」ボタン
    public void Yes()
    {
        switch (mode)
        {
            case 1: //上の階へ
                mkMazeScript.ResetReset();
                mkMazeScript.level--;
                mvHumanScript.DungeonLog2(mkMazeScript.level);
                break;
            case 3: //下の階へ
                mkMazeScript.ResetReset();
                mkMazeScript.level++;
                mvHumanScript.DungeonLog2(mkMazeScript.level);
                break;
            case 4: //キャンプ
                mkMazeScript.cmp.SetActive(true);
                break;
        }
        No();
    }

    //「いいえ」ボタン
    public void No()
    {
        mkMazeScript.dlg.SetActive(false);
        mvHumanScript.coroutineBool = false;
        stsWndCtrlScript.updStatus = 1;
    }
}
