/*
 * Moves the first-person player through DispMaze's maze one square per key press, reading gWall to
 * decide whether a step is allowed. Key handlers change px, py or dir immediately and then start a
 * coroutine that animates the transform. coroutineBool blocks all input until the animation ends,
 * and stays set while the dialog is open. After a step, status 1 makes the next Update check the
 * code of the new square and open the YesNoDialog in a matching mode. Forward moves also mark the
 * square as visited in the status's map dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mvHuman : MonoBehaviour
{
    // Start is called before the first frame update
    public float dir = 0f;  //dir=0 - up / dir=1 - left / dir=2 - down / dir=3 - right

    /// <summary>
    /// Square coordinates; square (px, py) reads gWall[py*2+1, px*2+1].
    /// </summary>
    public int px = 0;
    public int py = 0;

    public DispMaze mkMazeScript;
    public YesNoDialog YesNoDialogScript;
    public stsWndCtrl stsWndCtrlScript;

    public bool coroutineBool = false;

    private int status = 0; //状態: 0-待ち, 1-移動開始, 5-初期化直後
    private bool back = false;  //後退で移動した

    void Start()
    {
        status = 5;
    }

    // Update is called once per frame
    void Update()
    {

        if (coroutineBool == true) return;//コルーチン動作中は操作不能な状態にしておく

        if (status == 5)
        { //初期化直後
            // Moves the transform 4 units per square, matching DispMaze's spacing, so a preset
            // start position lines up.
            if(px!=0 || py!=0) transform.Translate(px * 4,0 , py * 4);
            status = 0;
        }

        if (status == 1)
        {
            //移動後の何かあるところ
            switch (mkMazeScript.gWall[py * 2 + 1, px * 2 + 1])
            {
                case 2: //階段発見 - 上に進む
                    YesNoDialogScript.mode = 3;
                    mkMazeScript.dlg.SetActive(true);
                    coroutineBool = true;
                    break;
                case 4: //階段発見 - 下に進む
                    YesNoDialogScript.mode = 1;
                    mkMazeScript.dlg.SetActive(true);
                    coroutineBool = true;
                    break;
                case 3:
                    // A gate turns the player back when their level is below the floor number. The
                    // position is stepped back opposite to the step just taken and the reverse
                    // animation plays, so the view ends up on the previous square again.
                    if (stsWndCtrlScript.sts._lv< mkMazeScript.level)
                    {
                        YesNoDialogScript.mode = 2; //ゲート- リベンジ
                        mkMazeScript.dlg.SetActive(true);
                        coroutineBool = true;
                        // Adding 2 for a backward step gives the direction actually moved. For
                        // example, backing up while facing 0 did py -= 1, so case 2 undoes it with
                        // py += 1.
                        switch ((dir + (back ? 2 : 0)) % 4)
                        {
                            case 0:
                                py -= 1;
                                break;
                            case 1:
                                px += 1;
                                break;
                            case 2:
                                py += 1;
                                break;
                            case 3:
                                px -= 1;
                                break;
                        }
                        StartCoroutine(back ? "MoveForward" : "MoveBack");
                    }
                    else
                    {
                        YesNoDialogScript.mode = 3;//ゲート - 進行
                        mkMazeScript.dlg.SetActive(true);
                        coroutineBool = true;
                    }
                    break;
                case 1: //迷宮の入り口
                    if (mkMazeScript.level != 1)
                    {
                        YesNoDialogScript.mode = 1; //迷宮の入り口 - 帰還
                        mkMazeScript.dlg.SetActive(true);
                        coroutineBool = true;
                    }else
                    {
                        YesNoDialogScript.mode = 4;//迷宮の入り口 - キャンプ
                        mkMazeScript.dlg.SetActive(true);
                        coroutineBool = true;
                    }
                    break;
                default:
                    break;
            }
            // Cleared so that arrival is handled only once per step.
            status = 0;
            back = false;
        }

        // Rで右回転
        if (Input.GetKeyDown("right"))
        {
            coroutineBool = true;
            StartCoroutine("RightMove");
            // Adding 3 instead of subtracting 1 keeps dir non-negative before the modulo below.
            dir += 4 - 1;

            stsWndCtrlScript.updStatus = 2;
        }

        // Lで左回転
        if (Input.GetKeyDown("left"))
        {
            coroutineBool = true;
            StartCoroutine("LeftMove");
            dir += 1;

            stsWndCtrlScript.updStatus = 2;
        }
        // Keeps dir in 0-3 after either turn.
        dir %= 4;

        //検索
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // The wall slot in front of the player sits between the two squares. At (3, 5) facing
            // 1, it is gWall[11, 6].
            int px_wk = px * 2 + 1;
            int py_wk = py * 2 + 1;

            switch (dir)
            {
                case 0:
                    py_wk += 1;
                    break;
                case 1:
                    px_wk -= 1;
                    break;
                case 2:
                    py_wk -= 1;
                    break;
                case 3:
                    px_wk += 1;
                    break;
            }

            // Space passes only through wall code 2, the slot DispMaze fills with the gate model.
            if (mkMazeScript.gWall[py_wk, px_wk] != 2) return;

            // At the edge of the maze the step is refused and nothing changes.
            switch (dir)
            {
                case 0:
                    if (py == mkMazeScript.MAX_Y - 1) return;
                    py += 1;
                    break;
                case 1:
                    if (px == 0) return;
                    px -= 1;
                    break;
                case 2:
                    if (py == 0) return;
                    py -= 1;
                    break;
                case 3:
                    if (px == mkMazeScript.MAX_X - 1) return;
                    px += 1;
                    break;
            }
            Debug.Log("(" + px.ToString() + "," + py.ToString() + ")");

            DungeonLog(mkMazeScript.level, px, py);

            coroutineBool = true;
            StartCoroutine("MoveForward");
            status = 1;

            stsWndCtrlScript.updStatus = 1;
        }

        // 上キーで前進
        if (Input.GetKeyDown("up"))
        {
            int px_wk = px * 2 + 1;
            int py_wk = py * 2 + 1;

            switch (dir)
            {
                case 0:
                    py_wk += 1;
                    break;
                case 1:
                    px_wk -= 1;
                    break;
                case 2:
                    py_wk -= 1;
                    break;
                case 3:
                    px_wk += 1;
                    break;
            }

            // The up key moves only through code 0, an open slot.
            if (mkMazeScript.gWall[py_wk, px_wk] != 0) return;

            switch (dir)
            {
                case 0:
                    py += 1;
                    break;
                case 1:
                    px -= 1;
                    break;
                case 2:
                    py -= 1;
                    break;
                case 3:
                    px += 1;
                    break;
            }
            Debug.Log("(" + px.ToString() + "," + py.ToString() + ")");

            DungeonLog(mkMazeScript.level, px, py);
            
            coroutineBool = true;
            StartCoroutine("MoveForward");
            status = 1;

            stsWndCtrlScript.updStatus = 1;
        }


        // ↓キーで後退
        if (Input.GetKeyDown("down"))
        {
            // Checks the slot behind the player, opposite to the facing direction.
            int px_wk = px * 2 + 1;
            int py_wk = py * 2 + 1;

            switch (dir)
            {
                case 0:
                    py_wk -= 1;
                    break;
                case 1:
                    px_wk += 1;
                    break;
                case 2:
                    py_wk += 1;
                    break;
                case 3:
                    px_wk -= 1;
                    break;
            }

            if (mkMazeScript.gWall[py_wk, px_wk] != 0) return;

            switch (dir)
            {
                case 0:
                    py -= 1;
                    break;
                case 1:
                    px += 1;
                    break;
                case 2:
                    py += 1;
                    break;
                case 3:
                    px -= 1;
                    break;
            }
            Debug.Log("(" + px.ToString() + "," + py.ToString() + ")");
            coroutineBool = true;
            StartCoroutine("MoveBack");
            status = 1;
            // The backward step is not logged as visited. back lets a gate reverse the step with
            // MoveForward.
            back = true;

            stsWndCtrlScript.updStatus = 1;
        }
    }

    /// <summary>
    /// Nine steps of 10° make a 90° turn; the left turn mirrors this.
    /// </summary>
    IEnumerator RightMove()
    {
        for (int turn = 0; turn < 90; turn += 10)
        {
            transform.Rotate(0, 10f, 0);
            yield return new WaitForSeconds(0.01f);
        }
        coroutineBool = false;
    }

    IEnumerator LeftMove()
    {
        for (int turn = 0; turn < 90; turn += 10)
        {
            transform.Rotate(0, -10f, 0);
            yield return new WaitForSeconds(0.01f);
        }
        coroutineBool = false;
    }

    /// <summary>
    /// Ten steps of 0.4 move one 4-unit square.
    /// </summary>
    IEnumerator MoveForward()
    {
        for (int i = 0; i < 10; i++)
        {
            transform.Translate(0, 0, 0.4f);
            yield return new WaitForSeconds(0.01f);
        }
        // Input stays blocked while the dialog opened on arrival is still showing.
        coroutineBool = mkMazeScript.dlg.activeSelf;
    }

    IEnumerator MoveBack()
    {
        for (int i = 0; i < 10; i++)
        {
            transform.Translate(0, 0, -0.4f);
            yield return new WaitForSeconds(0.01f);
        }
        coroutineBool = mkMazeScript.dlg.activeSelf;    //ゲートで戻されたときはダイアログが閉じるまで操作不能
    }

    /// <summary>
    /// Sets bit _y in the mask for column _x. For example, x = 2, y = 5 ORs 32 into entry 2. The
    /// first visit to a floor creates a MAX_X-long array.
    /// </summary>
    public void DungeonLog(int _f, int _x, int _y)
    {
        stsWndCtrlScript.sts._f = _f;
        if (stsWndCtrlScript.sts._floor_inf_dic.ContainsKey(_f))
        {
            stsWndCtrlScript.sts._floor_inf_dic[_f][_x] |= 1 << _y;
        }
        else
        {
            int[] w1 = new int[mkMazeScript.MAX_X];
            w1[_x] = 1 << _y;
            stsWndCtrlScript.sts._floor_inf_dic.Add(_f, w1);
        }
    }

    /// <summary>
    /// Same as DungeonLog, but uses the current px and py.
    /// </summary>
    public void DungeonLog2(int _f)
    {
        stsWndCtrlScript.sts._f = _f;
        if (stsWndCtrlScript.sts._floor_inf_dic.ContainsKey(_f))
        {
            stsWndCtrlScript.sts._floor_inf_dic[_f][this.px] |= 1 << this.py;
        }
        else
        {
            int[] w1 = new int[mkMazeScript.MAX_X];
            w1[this.px] = 1 << this.py;
            stsWndCtrlScript.sts._floor_inf_dic.Add(_f, w1);
        }
    }

}
