using UnityEngine;
using UnityEngine.UI;

public class stsWndCtrl : MonoBehaviour
{
    public CStatus sts;     //プレイヤーのステータス
    public int updStatus = 0;   //表示更新: 0-なし, 1-移動後, 2-回転後

    public mvHuman mvHumanScript;
    public Text stsText;

    // Start is called before the first frame update
    void Start()
    {
        //町から渡されたステータスを受け取る
        sts = SaveManager.sd;
    }

    // Update is called once per frame
    void Update()
    {
        if (updStatus == 0) return;

        sts._x = mvHumanScript.px;
        sts._y = mvHumanScript.py;
        stsText.text = sts.toStr2();
        updStatus = 0;
    }
}
