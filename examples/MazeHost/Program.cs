/*
 * Runs the dungeon scene as a console program. Scene clears the static state that any earlier
 * scene left in GameObject.objects, Input, Application and SceneManager. It then loads or creates
 * the named character, makes the template objects and the four scripts, wires their references,
 * sends Start to each and runs a first frame. Command turns one text command into a key held for a
 * single frame, or into a button click that counts only while its window shows. It then runs one
 * more frame and reports the level, cell and direction, plus any open dialog, camp or changed
 * status. Main feeds it lines from standard input until the scene ends or input runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MazeHost
{
    /// <summary>
    /// Plays the engine's part for the dungeon scene: builds the scene once in code, as the scene
    /// file and the inspector would, then runs its frames.
    /// </summary>
    public class Scene
    {
        public DispMaze maze;
        public mvHuman player;
        public YesNoDialog dialog;
        public stsWndCtrl stsWnd;

        /// <summary>
        /// The order of the Add calls fixes the order in which Start and Update run within a frame:
        /// maze, player, dialog, then status window.
        /// </summary>
        private List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        /// <summary>
        /// The status text is appended to a report only when it differs from this, so an unchanged
        /// status is not printed again.
        /// </summary>
        private string shown;   //前回表示したステータス

        public Scene(string name)
        {
            //前のシーンの状態を消す
            GameObject.objects.Clear();
            Input.key = null;
            Application.quitRequested = false;
            SceneManager.loadedScene = null;

            //町の役: セーブがあれば読み込み、なければキャラクターを作る
            SaveManager.sd = null;
            SaveManager.load(name);
            if (SaveManager.sd == null)
            {
                SaveManager.sd = new CStatus();
                SaveManager.sd.Create(name);
            }

            //DispMaze.Initial が複製する元のオブジェクト
            foreach (string t in new string[] { "noKabe", "kabe2", "gate2", "yuka", "down" }) new GameObject(t);
            new GameObject("camp");
            maze = Add<DispMaze>("maze");
            player = Add<mvHuman>("player");
            player.transform.position = new Vector3(2, 2, 0);   //マス(0,0)
            //ダイアログの文は、プレイヤーが開いたのと同じフレームの Update で決まる
            dialog = Add<YesNoDialog>("YesNoDialog");
            // The Text sits on the same object as its script and is only reachable through the
            // field set here.
            dialog.msgText = dialog.gameObject.AddComponent<Text>();
            stsWnd = Add<stsWndCtrl>("stsWnd");
            stsWnd.stsText = stsWnd.gameObject.AddComponent<Text>();

            //インスペクターで設定する値
            maze.stsWndCtrlScript = stsWnd;
            player.mkMazeScript = maze;
            player.YesNoDialogScript = dialog;
            player.stsWndCtrlScript = stsWnd;
            dialog.mkMazeScript = maze;
            dialog.mvHumanScript = player;
            dialog.stsWndCtrlScript = stsWnd;
            stsWnd.mvHumanScript = player;

            // Start runs only after every reference is wired, because each script's Start may use
            // the others, for example stsWndCtrl taking SaveManager.sd.
            foreach (MonoBehaviour s in scripts) s.SendMessage("Start");
            Frame();
        }

        private T Add<T>(string name) where T : MonoBehaviour, new()
        {
            T s = new GameObject(name).AddComponent<T>();
            scripts.Add(s);
            return s;
        }

        public bool Ended
        {
            // Becomes true after "quit" (Application.Quit) or "town" (a scene load), and ends the
            // loop in Main.
            get { return Application.quitRequested || SceneManager.loadedScene != null; }
        }

        public void Frame()
        {
            foreach (MonoBehaviour s in scripts)
            {
                // Scripts whose object was deactivated get no Update, as in the engine.
                if (s.gameObject.activeSelf) s.SendMessage("Update");
            }
        }

        /// <summary>
        /// Runs one command and returns the lines printed for it. A key is pressed for one frame,
        /// then one more frame runs; a button is clicked only while its window shows.
        /// </summary>
        public string Command(string cmd)
        {
            // Visibility is read before the command runs, so "yes" while no dialog shows does
            // nothing but still runs the frame at the end.
            bool dlgShown = maze.dlg.activeSelf;
            bool cmpShown = maze.cmp.activeSelf;
            switch (cmd)
            {
                case "up":
                case "down":
                case "left":
                case "right":
                case "space":
                case "c":
                    // The key is set for exactly one frame and then cleared, so GetKeyDown sees it
                    // once and the frame at the end runs with no key.
                    Input.key = cmd;
                    Frame();
                    Input.key = null;
                    break;
                case "yes":
                    if (dlgShown) dialog.Yes();
                    break;
                case "no":
                    if (dlgShown) dialog.No();
                    break;
                case "exitcamp":
                    if (cmpShown) maze.ExitCamp();
                    break;
                case "town":
                    if (cmpShown) maze.GotoTown();
                    break;
                case "quit":
                    if (cmpShown) maze.ExitGame();
                    break;
            }
            // This extra frame lets scripts react to what the command changed, for instance the
            // dialog's Update filling its message in the frame after it opened. It is skipped once
            // the scene has ended.
            if (!Ended) Frame();

            // For example "level 1 (0, 0) dir 0" for a new character on the first floor facing up.
            string line = "level " + maze.level.ToString() + " (" + player.px.ToString() + ", " + player.py.ToString() + ") dir " + player.dir.ToString();
            if (maze.dlg.activeSelf) line += " | " + dialog.msgText.text;
            if (maze.cmp.activeSelf) line += " | camp";
            if (stsWnd.stsText.text != shown)
            {
                shown = stsWnd.stsText.text;
                line += "\n" + shown;
            }
            return line;
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("使い方: MazeHost NAME  (標準入力: up down left right space c yes no exitcamp town quit)");
                return;
            }
            Scene scene = new Scene(args[0]);
            string cmd;
            // Unknown commands match no case but still run one frame and print a report; end of
            // input (null) stops the loop.
            while (!scene.Ended && (cmd = Console.ReadLine()) != null)
            {
                Console.WriteLine(scene.Command(cmd.Trim()));
            }
        }
    }
}
