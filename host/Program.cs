using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays Unity's part. It builds the first scene, runs the player loop, and reads
    /// standard input as the touch screen: `tap X Y`, `drag X1 Y1 X2 Y2`, `back` (the Escape
    /// key), `online` (the phone gets a connection), `quit`, or the message a screen's button
    /// sends to the active flow state. The run ends at the end of input or when the game quits.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Frames run at most before the first line is read, and after each line (60 frames a
        /// second).
        /// </summary>
        public const int k_startFrames = 900;
        public const int k_stepFrames = 900;

        /// <summary>
        /// Frames a screen stays active, with no transition, before the host reads the next line.
        /// </summary>
        public const int k_settledFrames = 60;
        public const int k_minFrames = 240;

        /// <summary>
        /// A typed drag moves over this many frames.
        /// </summary>
        public const int k_dragSteps = 10;

        public static int Main(string[] in_args)
        {
            // What an earlier run saved is reported as found; only later saves are reported.
            if (Directory.Exists(Engine.DataPath))
            {
                foreach (string file in Directory.GetFiles(Engine.DataPath))
                {
                    s_savedFiles[file] = File.GetLastWriteTimeUtc(file);
                    Console.WriteLine("Found " + Path.GetFileName(file));
                }
            }

            // Started with a scene's name, the host opens that scene, as the editor would.
            string scene = in_args.Length > 0 ? in_args[0] : Scenes.k_boot;
            Scenes.Start(scene);
            if (!Run(scene == Scenes.k_boot ? k_startFrames : Scenes.k_devSceneFrames))
            {
                return 0;
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }

                Apply(line);
                if (!Run(k_stepFrames))
                {
                    return 0;
                }
            }

            Console.WriteLine("End of input");
            return 0;
        }

        private static readonly Dictionary<string, DateTime> s_savedFiles = new Dictionary<string, DateTime>();
        private static string s_screen;

        /// <summary>
        /// Runs frames, then reports the screen now showing and the files saved meanwhile; false
        /// once the game has quit.
        /// </summary>
        public static bool Run(int in_frames)
        {
            // Past the first four seconds it stops early, once the screen has stayed active for a
            // second with no transition.
            int settledFrames = 0;
            for (int i = 0; i < in_frames && (i < k_minFrames || settledFrames < k_settledFrames); ++i)
            {
                Engine.Frame();
                if (Engine.QuitRequested)
                {
                    Console.WriteLine("Quit");
                    return false;
                }
                settledFrames = IsSettled() ? settledFrames + 1 : 0;
            }

            Report();
            return true;
        }

        /// <summary>
        /// The current scene's flow service, or null while no scene director has one.
        /// </summary>
        public static FlowService ActiveFlowService()
        {
            LordeRix.LocalDirector director = LordeRix.LocalDirector.GetInstance();
            return director != null ? director.GetService<FlowService>() : null;
        }

        /// <summary>
        /// The flow state on top of the current scene's stack: the screen showing, or null.
        /// </summary>
        public static FlowState ActiveScreen()
        {
            FlowService flowService = ActiveFlowService();
            return flowService != null ? flowService.GetActiveStackState() : null;
        }

        private static bool IsSettled()
        {
            // A developer scene has no screen: it has settled once its labels stay unchanged.
            FlowState state = ActiveScreen();
            if (state == null)
            {
                return Scenes.IsDevSceneQuiet();
            }
            return LordeRix.LocalDirector.GetInstance().IsReady() && ActiveFlowService().IsReadyForStateChange()
                && state.GetCurrentState() == FlowStateFSM.State.ACTIVE;
        }

        private static void Report()
        {
            FlowState state = ActiveScreen();
            string screen = state != null ? state.name : string.Empty;
            if (screen != s_screen)
            {
                s_screen = screen;
                Console.WriteLine("Screen: " + screen);
            }

            if (!Directory.Exists(Engine.DataPath))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(Engine.DataPath))
            {
                DateTime written = File.GetLastWriteTimeUtc(file);
                DateTime known;
                if (!s_savedFiles.TryGetValue(file, out known) || known != written)
                {
                    s_savedFiles[file] = written;
                    Console.WriteLine("Saved " + Path.GetFileName(file));
                }
            }
        }

        /// <summary>
        /// Turns one typed line into input, or into a button's message to the active flow state.
        /// </summary>
        public static void Apply(string in_line)
        {
            string[] words = in_line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words[0] == "back")
            {
                Input.PressKey(KeyCode.Escape);
            }
            else if (words[0] == "online")
            {
                Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            else if (words[0] == "tap" && words.Length == 3)
            {
                Vector2 at = new Vector2(Number(words[1]), Number(words[2]));
                Touch(at, TouchPhase.Began);
                Touch(at, TouchPhase.Ended);
            }
            else if (words[0] == "hold" && words.Length == 3)
            {
                s_holdFrames = (int)(Number(words[2]) / Time.deltaTime);
                SendMessage(words[1]);
                s_holdFrames = 0;
            }
            else if (words[0] == "drag" && words.Length == 5)
            {
                // The finger moves in steps and holds still at the end before it lifts, so
                // nothing is flung.
                Vector2 from = new Vector2(Number(words[1]), Number(words[2]));
                Vector2 to = new Vector2(Number(words[3]), Number(words[4]));
                Touch(from, TouchPhase.Began);
                for (int step = 1; step <= k_dragSteps; ++step)
                {
                    Touch(Vector2.Lerp(from, to, (float)step / k_dragSteps), TouchPhase.Moved);
                }
                Touch(to, TouchPhase.Stationary);
                Touch(to, TouchPhase.Ended);
            }
            else
            {
                SendMessage(in_line);
            }
        }

        /// <summary>
        /// A button on screen that sends the message is pressed, as a tap on it would be, if it is
        /// interactable; a button that is not takes no tap. With no such button, the message goes
        /// straight to the active flow state.
        /// </summary>
        public static FlowActionResult SendMessage(string in_message)
        {
            try
            {
                UnityEngine.UI.Selectable notInteractable = null;
                foreach (FAGenericMessage action in UnityEngine.Object.FindObjectsOfType<FAGenericMessage>())
                {
                    UnityEngine.UI.Button button = action.GetComponent<UnityEngine.UI.Button>();
                    if (action.m_message == in_message && button != null)
                    {
                        if (!button.IsInteractable())
                        {
                            notInteractable = button;
                            continue;
                        }
                        Console.WriteLine("Press " + action.name);
                        Click(button);
                        return FlowActionResult.EXECUTED;
                    }
                }

                // A control may also be named, or a button a screen builds by the name it tracks
                // it by or by the name of the list item holding it: a toggle flips, a button is
                // pressed.
                foreach (UnityEngine.UI.Selectable control in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Selectable>())
                {
                    TutorialTrackerMono tracker = control.GetComponent<TutorialTrackerMono>();
                    Transform item = control.transform.parent;
                    if (control.name == in_message || (tracker != null && tracker.TrackerName == in_message) || (item != null && item.name == in_message))
                    {
                        if (!control.IsInteractable())
                        {
                            notInteractable = control;
                            continue;
                        }
                        Console.WriteLine("Press " + control.name);
                        UnityEngine.UI.Toggle toggle = control as UnityEngine.UI.Toggle;
                        if (toggle != null)
                        {
                            toggle.isOn = !toggle.isOn;
                        }
                        else if (control is UnityEngine.UI.Button)
                        {
                            Click((UnityEngine.UI.Button)control);
                        }
                        return FlowActionResult.EXECUTED;
                    }
                }

                if (notInteractable != null)
                {
                    Console.WriteLine(notInteractable.name + " is not interactable");
                    return FlowActionResult.NOT_EXECUTED;
                }

                FlowState state = ActiveScreen();
                if (state == null)
                {
                    Console.WriteLine("No screen takes \"" + in_message + "\"");
                    return FlowActionResult.NOT_EXECUTED;
                }

                FlowActionResult result = FAGenericMessageStatic.Execute(state, in_message);
                Console.WriteLine(state.name + ": \"" + in_message + "\" -> " + result);
                return result;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return FlowActionResult.NOT_EXECUTED;
            }
        }

        /// <summary>
        /// Frames the finger stays down on a button pressed by a `hold` line.
        /// </summary>
        private static int s_holdFrames;

        /// <summary>
        /// A tap on a button: pointer down (held for s_holdFrames frames), pointer up over the
        /// button, then the button's click and the object's other click handlers (a tab selects
        /// itself), as the event system sends a tap to every handler on the object.
        /// </summary>
        private static void Click(UnityEngine.UI.Button in_button)
        {
            UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            pointer.hovered.Add(in_button.gameObject);
            foreach (UnityEngine.EventSystems.IPointerDownHandler handler in in_button.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>())
            {
                handler.OnPointerDown(pointer);
            }
            for (int i = 0; i < s_holdFrames; ++i)
            {
                Engine.Frame();
            }
            foreach (UnityEngine.EventSystems.IPointerUpHandler handler in in_button.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>())
            {
                handler.OnPointerUp(pointer);
            }
            in_button.onClick.Invoke();
            foreach (UnityEngine.EventSystems.IPointerClickHandler handler in in_button.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
            {
                handler.OnPointerClick(pointer);
            }
        }

        /// <summary>
        /// One frame of a finger on the screen; as on a phone, the touch also moves the mouse.
        /// </summary>
        private static void Touch(Vector2 in_position, TouchPhase in_phase)
        {
            Input.SetTouches(new Touch { position = in_position, phase = in_phase });
            Input.SetMouse(in_position, in_phase != TouchPhase.Ended);
            Engine.Frame();
            if (in_phase == TouchPhase.Ended)
            {
                Input.SetTouches();
            }
        }

        private static float Number(string in_word)
        {
            return float.Parse(in_word, CultureInfo.InvariantCulture);
        }
    }
}
