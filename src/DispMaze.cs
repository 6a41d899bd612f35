/*
 * Builds a 3D maze from the grid that CMaze produces and handles the camp, quit and return-to-town
 * actions. Start sets wk_level to -1, and Update calls Initial whenever the public level differs
 * from wk_level, so the first frame always builds a maze. Initial clones template objects found by
 * name into floor, ceiling and wall arrays, and ResetReset destroys those clones. gWall is also
 * read by mvHuman: cells at odd-odd indices are squares, and cells with exactly one odd index are
 * wall slots.
 */
using MakeMaze;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DispMaze : MonoBehaviour
{
    public int MAX_X = 20; //X座標の壁の数
    public int MAX_Y = 20;    //Y座標の壁の数
    public int level = 1;

    /// <summary>
    /// Indexed [y, x] over a grid of at least 2*MAX_Y+1 by 2*MAX_X+1 cells; square (x, y) sits at
    /// [2*y+1, 2*x+1].
    /// </summary>
    public int[,] gWall;           //壁の情報を保持し、座標を指定して壁の状態を知る

    public GameObject[] kbs;//kabe0
    public GameObject[,]yks;//床
    public GameObject[,]tjs;//天井


    public GameObject futa;
    public GameObject soko;
    public GameObject dlg;
    public GameObject cmp;

    public stsWndCtrl stsWndCtrlScript;

    //壁を削除する
    public void ResetReset()
    {
        // kbs holds one slot per odd-parity cell of the (2*MAX_Y+1) x (2*MAX_X+1) grid, which is
        // 2*MAX_X*MAX_Y + MAX_X + MAX_Y, at most (MAX_X+1)*(MAX_Y+1)*2, so every wall Initial
        // created is destroyed here.
        for (int i = 0; i < (MAX_X + 1) * (MAX_Y + 1) * 2; i++)
        {
            Destroy(kbs[i]);
        }
        // Floor and ceiling arrays are MAX_Y by MAX_X, matching how Initial allocates them.
        for (int i1 = 0; i1 < MAX_Y; i1 ++)
        {
            for (int i2 = 0; i2 < MAX_X; i2 ++)
            {
                Destroy(yks[i1,i2]);
                Destroy(tjs[i1, i2]);
            }
        }

        // futa and soko are single slabs that span the whole maze, so each is destroyed once.
        Destroy(futa);
        Destroy(soko);
    }

    /// <summary>
    /// The level Initial last built; Update compares level with it to decide when to rebuild.
    /// </summary>
    private int wk_level;
    //壁を作成する
    public void Initial(int _level)
    {
        //Instantiateで最初に置かれている壁が複製される
        wk_level = _level;
        //壁の数よりもオブジェクトの数を増やしておく
        kbs = new GameObject[(MAX_X + 1) * (MAX_Y + 1) * 2];
        // One floor piece and one ceiling piece per square, indexed [row, column].
        yks = new GameObject[MAX_Y, MAX_X];
        tjs = new GameObject[MAX_Y, MAX_X];

        // Index 0 is the ordinary floor piece and index 1 is the piece used on squares whose code
        // is special.
        GameObject[] gameObjects = new GameObject[2];
        gameObjects[0] = GameObject.Find("yuka");
        gameObjects[1] = GameObject.Find("down");

        //複製元となるオブジェクト
        GameObject[] defKbs = new GameObject[3];
        // The wall code in gWall is used directly as the index here, so wall slots must hold only
        // 0, 1 or 2 (no wall, wall, gate).
        defKbs[0] = GameObject.Find("noKabe");
        defKbs[1] = GameObject.Find("kabe2");
        defKbs[2] = GameObject.Find("gate2");

        Vector3 wk = defKbs[0].transform.position;
        Debug.Log(wk.ToString());
        // The end of Initial raises the templates by 100. If they are still raised from an earlier
        // build, they are lowered first so that the clones copy a ground-level position.
        if (wk.y >= 99.9)
        {
            defKbs[0].transform.Translate(0, -100, 0);
            defKbs[1].transform.Translate(0, -100, 0);
            defKbs[2].transform.Translate(0, -100, 0);
            gameObjects[0].transform.Translate(0, -100, 0);
            gameObjects[1].transform.Translate(0, -100, 0);
        }


        //MakeMazeスクリプトにお任せ
        MakeMaze.CMaze ms = new CMaze(_level);
        // gWall refers to the generator's cur array.
        gWall = ms.cur;

        for (int i = 0; i < MAX_Y; i++)
        {
            for (int i2 = 0; i2 < MAX_X; i2++)
            {
                // Floor pieces use the special piece for codes 2 or 3. Square (x=2, y=1) is
                // shifted by (4*2+2, 0, 4*1) = (10, 0, 4), so squares are 4 units apart.
                if (gWall[i * 2 + 1, i2 * 2 + 1] == 2 ||
                    gWall[i * 2 + 1, i2 * 2 + 1] == 3)
                {
                    yks[i, i2] = 
             Instantiate(gameObjects[1]);
                }
                else
                {
                    yks[i, i2] =
             Instantiate(gameObjects[0]);
                }
                yks[i, i2].transform.Translate(4 * i2+2, 0, 4 * i );

                // Ceiling pieces use the special piece for codes 1 or 4 and sit 4 units above the
                // floor.
                if (gWall[i * 2 + 1, i2 * 2 + 1] == 1 ||
                    gWall[i * 2 + 1, i2 * 2 + 1] == 4)
                {
                    tjs[i, i2] =
             Instantiate(gameObjects[1]);
                }
                else
                {
                    tjs[i, i2] =
             Instantiate(gameObjects[0]);
                }
                tjs[i, i2].transform.Translate(4 * i2 + 2, 4, 4 * i);
            }
        }

        // n counts wall slots in row-major order and fills kbs sequentially.
        int n = 0;
        //gWallに入っている分だけfor文で処理をまわす
        for (int i = 0; i < MAX_Y * 2 + 1; i++)
        {
            for (int i2 = 0; i2 < MAX_X * 2 + 1; i2++)
            {

                //通路にあたる部分を検知して処理
                if (((i2 + i) & 1) !=0)

                {
                    //gWall[i, i2]で壁の配置を取得しGameObject型に戻す
                    //壁を配置することでそれぞれで向きがずれるので調整する


                    kbs[n] = Instantiate(defKbs[gWall[i, i2]]);

                    // An even row with an odd column is a wall between two rows. Slot (row 0,
                    // column 1) shifts by (0, 0, -2). An odd row with an even column is rotated
                    // 90° to face sideways: slot (row 1, column 0) shifts by (0, 0, 2).
                    if ((i & 1) == 0)
                    {
                        kbs[n].transform.Translate(2 * i2 - 2, 0, 2 * i - 2);
                    }
                    else
                    {
                        kbs[n].transform.Translate(2 * i2, 0, 2 * i);
                        kbs[n].transform.Rotate(0, 90, 0);
                    }
                    n++;
                }
            }
        }

        //床と出口部分の床を指定の場所に配置してサイズ調整
        futa = Instantiate(GameObject.Find("yuka"));
        soko = Instantiate(GameObject.Find("yuka"));
        futa.transform.Translate(MAX_X * 2f, 5.2f, MAX_Y * 2 - 2.5f);
        futa.transform.localScale = new Vector3(MAX_X * 4, 1, MAX_Y * 4);
        soko.transform.Translate(MAX_X * 2f, -1.5f, MAX_Y * 2 - 2.5f);
        soko.transform.localScale = new Vector3(MAX_X * 4, 0, MAX_Y * 4);


        // Parks the templates 100 units up, out of the play area; the y >= 99.9 check above lowers
        // them again on the next build.
        defKbs[0].transform.Translate(0, 100, 0);
        defKbs[1].transform.Translate(0, 100, 0);
        defKbs[2].transform.Translate(0, 100, 0);
        gameObjects[0].transform.Translate(0, 100, 0);
        gameObjects[1].transform.Translate(0, 100, 0);
    }



    // Start is called before the first frame update
    void Start()
    {
        // Both objects are looked up while still active, because GameObject.Find returns only
        // active objects, and then hidden until needed.
        dlg = GameObject.Find("YesNoDialog");
        dlg.SetActive(false);

        cmp = GameObject.Find("camp");
        cmp.SetActive(false);

        // -1 never equals a real level, so the first Update builds the maze.
        wk_level = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // Any change to level, from anywhere, rebuilds the maze on the next frame.
        if (level != wk_level) Initial(level);

            if (Input.GetKeyDown(KeyCode.C))
        {
            cmp.SetActive(true);
        }
    }

    public void ExitCamp()
    {
        cmp.SetActive(false);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void GotoTown()
    {
        // Floor 0 is what toStr2 shows as the town. The status is handed to SaveManager and
        // written to the file named after the character before the start scene is loaded.
        stsWndCtrlScript.sts._f = 0;
        SaveManager.sd = stsWndCtrlScript.sts;
        SaveManager.save(stsWndCtrlScript.sts._name);
        SceneManager.LoadScene("StartScene");

        
        // Runs in the same call after LoadScene; PlayerPrefs.Save writes the preference to disk.
        PlayerPrefs.SetString("name", "[0123456789][0123456789]"+stsWndCtrlScript.sts._name);
        PlayerPrefs.Save();
    }
}
