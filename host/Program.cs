/*
 * Reads commands from standard input one line at a time, runs the engine in fixed frames of 1/30
 * second, and fakes pointer input on named scene objects. The tap, drag and click commands each
 * add 0.1 seconds of frames after the input, so their handlers get to act. Run keeps its clock in
 * static fields across calls. It prints a status line each time that clock passes a whole second,
 * giving the active scene, the gem count, the number of walkers, and the z, HP and rank of every
 * motorcycle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The engine's part: loads the Start scene, runs frames and passes typed input on as pointer events.
public static class Program
{
    private const float FrameTime = 1f / 30f;
    private static float sClock;
    private static int sLastStatus;

    public static void Main()
    {
        PlayerLoop.rethrowExceptions = false;
        SceneManager.LoadScene("Start");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The line splits into at most two parts, the command word and the rest, so "drag 40"
            // gives ["drag", "40"]. A blank line gives no parts and is skipped.
            string[] args = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length == 0) continue;
            switch (args[0])
            {
                case "quit": return;
                // The wait command runs its own frames and continues the loop, so it skips the
                // extra 0.1 seconds that the other input commands get.
                case "wait": Run(float.Parse(args[1], CultureInfo.InvariantCulture)); continue;
                case "tap": Press(GameObject.Find("touch"), null); break;
                case "drag": Press(GameObject.Find("touch"), new Vector2(float.Parse(args[1], CultureInfo.InvariantCulture), 0f)); break;
                case "click": Press(GameObject.Find(args.Length > 1 ? args[1] : ""), null); break;
                default: Console.WriteLine("unknown command: " + line); continue;
            }
            // At 1/30 second per frame, 0.1 seconds rounds to 3 frames.
            Run(0.1f);
        }
    }

    /// <summary>
    /// Every call sends pointer down and pointer up to the object. A drag also sends begin-drag,
    /// drag and end-drag between them. The same event object is used for all calls, and only
    /// components on that one object receive them.
    /// </summary>
    private static void Press(GameObject go, Vector2? drag)
    {
        // Unity's bool conversion is false for a null object and for one that has been destroyed.
        if (!go) { Console.WriteLine("no such object"); return; }
        PointerEventData e = new PointerEventData() { button = PointerEventData.InputButton.Left, pointerEnter = go, pointerPress = go };
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        if (drag.HasValue)
        {
            e.delta = drag.Value;
            Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
            Send<IDragHandler>(go, h => h.OnDrag(e));
            Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
        }
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
    }

    private static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        // GetComponents with an interface type returns every component on the object that
        // implements it.
        foreach (T handler in go.GetComponents<T>()) call(handler);
    }

    private static void Run(float seconds)
    {
        // The frame count is seconds divided by FrameTime, rounded, with a minimum of 1. For
        // example, 2 seconds gives 60 frames, and 0.01 seconds rounds to 0, which becomes 1.
        for (int i = 0, n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); i < n; i++)
        {
            PlayerLoop.Frame(FrameTime);
            sClock += FrameTime;
            // The truncated clock goes up by one at each whole second, so at most one status line
            // is printed per second of game time.
            if ((int)sClock > sLastStatus)
            {
                sLastStatus = (int)sClock;
                List<string> bikes = new List<string>();
                foreach (Motorcycle m in UnityEngine.Object.FindObjectsOfType<Motorcycle>())
                {
                    bikes.Add(string.Format(CultureInfo.InvariantCulture, "{0} z={1:0.0} HP={2:0} rank={3}", m.GetType().Name, m.transform.position.z, m.HP, m.rank));
                }
                Console.WriteLine(string.Format("[{0}s] scene={1} gem={2} walkers={3} | {4}", sLastStatus, SceneManager.GetActiveScene().name, GameManager.gem,
                    UnityEngine.Object.FindObjectsOfType<MapElementWalker>().Length, string.Join(" | ", bikes)));
            }
        }
    }
}
