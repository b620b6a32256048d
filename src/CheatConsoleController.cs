/*
 * Runs an in-game cheat console drawn with IMGUI. Awake builds each command with an id, help text,
 * usage string and action, collects them in commandList, and subscribes to input actions. The
 * Console action toggles the panel and switches the game state between CHEAT_CONSOLE and
 * OVERWORLD. ConsoleEnter runs every command whose id appears in the typed text, then clears the
 * input, hides the panel and returns to OVERWORLD. Input is handled only in those two states, and
 * OnGUI draws the help list and text field only while the console is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RensaTro;
using RensaTro.Utils;
using RensaTro.Enums;
using RensaTro.Items;
using System;
using Events;

public class CheatConsoleController : MonoBehaviour
{


    [SerializeField] public GameObject worker;

    /// <summary>
    /// OnGUI draws nothing while this is false, and HandleConsoleToggle flips it.
    /// </summary>
    bool showConsole;
    /// <summary>
    /// Set only by the help command, so once true the help list is drawn above the text field every
    /// time the console is open.
    /// </summary>
    bool showHelp;
    /** Contains the current input on the KEYBOARD. */
    string input;
    /// <summary>
    /// The command fields are static but are assigned in Awake, and their actions capture this
    /// instance, for example to set showHelp or start coroutines.
    /// </summary>
    public static DebugCommand HELP;
    public static DebugCommand DESTROY_ALL;
    public static DebugCommand TOGGLE_UI;
    public static DebugCommand TOGGLE_DAYNIGHT;

    public static DebugCommand TOGGLE_CAMERA;
    /// <summary>
    /// For int commands, HandleConsoleEnter parses the second word of the input as the argument.
    /// </summary>
    public static DebugCommand<int> SET_TIME;
    public static DebugCommand<int> SET_GAMESPEED;
    public static DebugCommand<int> ADD_WORKER;

    /// <summary>
    /// Receives the second and third words rejoined with a space, so "add_resource X 5" passes "X
    /// 5".
    /// </summary>
    public static DebugCommand<String> ADD_RESOURCE;

    public static DebugCommand UNLOCK_BUILDINGS;
    public static DebugCommand UNLOCK_MATERIALS;


    public static DebugCommand ROTATE_CAMERA;
    /// <summary>
    /// Holds both plain and generic commands as object; the order here sets the help order and the
    /// order in which matched commands run.
    /// </summary>
    public List<object> commandList;
    /// <summary>
    /// Scroll position of the help list, kept between OnGUI calls.
    /// </summary>
    Vector2 scroll;

    private void Awake()
    {
        // Removed again in OnDestroy so a destroyed console stops receiving input.
        MonoSingleton<EventManager>.Instance.InputAction += OnInputAction;

        HELP = new DebugCommand("help",
                                "Shows a list of possible commands",
                                "help",
                                () =>
                                {
                                    showHelp = true;
                                });

        DESTROY_ALL = new DebugCommand("destroy_all",
                                       "Destroys all items placed in the world.",
                                       "destroy_all",
                                       () =>
                                       {
                                           Debug.Log("This is a problem for future me or Robin");
                                       });

        ADD_WORKER = new DebugCommand<int>("add_worker",
                                                  "Buys a set amount of workers.",
                                                  "buy_worker <worker_amount>",
                                                  (x) =>
                                                  {
                                                      // Hires x workers at the world point under the mouse
                                                      // cursor.
                                                      MonoSingleton<WorkerManager>.Instance.HireWorker(x, Mouse3D.GetMouseWorldPosition());
                                                  });

        TOGGLE_UI = new DebugCommand("toggle_ui",
                                     "Toggles the ui on or off",
                                     "toggle_ui",
                                     () =>
                                     {
                                         UIManager.Instance.ToggleAll();
                                     });

        TOGGLE_DAYNIGHT = new DebugCommand("toggle_daynight_cycle",
                                     "Toggles the day night cycle on or off. Pauses at current time",
                                     "toggle_daynight_cycle",
                                     () =>
                                     {
                                         DayNightManager.Instance.pause = !DayNightManager.Instance.pause;
                                     });

        TOGGLE_CAMERA = new DebugCommand("toggle_camera",
                                     "Toggles the input of the movement and rotation on or off",
                                     "toggle_camera",
                                     () =>
                                     {
                                         // Flips the Locked flag on the CameraController found on
                                         // the main camera or one of its parents.
                                         Camera.main.GetComponentInParent<CameraController>().Locked = !Camera.main.GetComponentInParent<CameraController>().Locked;
                                     });

        SET_TIME = new DebugCommand<int>("set_time",
                                                  "Changes the current time of the daynight system.",
                                                  "set_time <hour>",
                                                  (x) =>
                                                  {
                                                      DayNightManager.Instance.SetHour(x);
                                                  });

        SET_GAMESPEED = new DebugCommand<int>("set_gamespeed",
                                              "Sets the amount of ticks per second. Max 8.",
                                              "set_gamespeed <amount>",
                                              (x) =>
                                              {
                                                  MonoSingleton<TickManager>.Instance.SetTicksPerSecond(x, false);
                                              });

        ADD_RESOURCE = new DebugCommand<String>("add_resource",
                "Adds y to resource x.",
                "add_resource <resource_type> <amount>",
                (x) =>
                {
                    // Split() with no arguments splits on whitespace, so "X 5" gives the type name
                    // at index 0 and the amount at index 1.
                    var split = x.Split();
                    var resourceDefinition = ResourceDefinitionManager.Instance.getResourceDefinition(split[0]);
                    // An unknown resource name only logs a warning, and nothing is added.
                    if(resourceDefinition == null) 
                    {
                        Debug.LogWarning(split[0] + " is not a valid resource type");
                        return;
                    }
                    // A non-numeric amount makes int.Parse throw a FormatException, so nothing is
                    // added.
                    var amount = int.Parse(split[1]);
                    Debug.Log("resourceType: " + split[0] + ". Amount: " + amount.ToString());
                    //We split the string with a space so first part is the type, rest is the amount
                    MonoSingleton<GlobalResourceManager>.Instance.inventory.AddResource(new ResourceRequirement(resourceDefinition.InternalResource, amount, false));
                });

        UNLOCK_BUILDINGS = new DebugCommand("unlock_buildings",
                                                  "Unlocks all buildings instantly.",
                                                  "unlock_buildings",
                                                  () =>
                                                  {
                                                      // Unlocks each building research entry by the name
                                                      // of the item it unlocks.
                                                      foreach (BuildingResearchDefinition buildingResearchDefinition in UnlockablesManager.Instance.buildingUnlocks)
                                                      {
                                                          UnlockablesManager.Instance.UnlockGridItem(buildingResearchDefinition.ItemToUnlock.Name);
                                                      }
                                                  });

        UNLOCK_MATERIALS = new DebugCommand("unlock_materials",
                                            "Unlocks all materials instantly.",
                                            "unlock_materials",
                                            () =>
                                            {
                                                foreach (DefaultNamespace.MaterialResearchDefinition matResearchDef in UnlockablesManager.Instance.materialUnlocks)
                                                {
                                                    UnlockablesManager.Instance.UnlockMaterial(matResearchDef.ItemToUnlock.Name);
                                                }
                                            });

        ROTATE_CAMERA = new DebugCommand("rotate_camera",
                                         "gently rotates around camera center once",
                                         "rotate_camera",
                                         () =>
                                         {
                                             // Rotates 20 degrees over 3 seconds with smoothing
                                             // 20; the coroutine runs on this console object, not
                                             // on the camera.
                                             float rotationTime = 3;
                                             float rotationDegrees = 20;
                                             float smoothing = 20f;
                                             CameraController cam = Camera.main.GetComponentInParent<CameraController>();
                                             StartCoroutine(cam.RotateOverTime(rotationTime, rotationDegrees, smoothing));
                                         });



        // A command must be listed here to be runnable from the console or shown in help.
        commandList = new List<object>
        {
            HELP,
            DESTROY_ALL,
            ADD_WORKER,
            SET_GAMESPEED,
            ADD_RESOURCE,
            TOGGLE_UI,
            TOGGLE_DAYNIGHT,
            TOGGLE_CAMERA,
            SET_TIME,
            UNLOCK_BUILDINGS,
            UNLOCK_MATERIALS,
            ROTATE_CAMERA,
        };
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.InputAction -= OnInputAction;
    }

    void OnInputAction(object sender, InputActionEventArgs eventArgs)
    {
        // Input is ignored in every other state, so the console cannot be opened or used there.
        if (StateManager.Instance().CurrentState != GameState.OVERWORLD &&
            StateManager.Instance().CurrentState != GameState.CHEAT_CONSOLE)
        {
            return;
        }
        if (eventArgs.MatchesButtonDown(InputAction.Console))
        {
            HandleConsoleToggle();
        }
        if (eventArgs.MatchesButtonDown(InputAction.ConsoleEnter))
        {
            HandleConsoleEnter();
        }
    }

    void OnGUI()
    {
        if (!showConsole) return;
        // y is the top of the text field; it moves down 100 pixels when the 90-pixel-high help box
        // is drawn above it.
        float y = 0f;
        if (showHelp)
        {
            // Content height is 20 pixels per command, so 12 commands give 240 pixels, scrolled
            // inside the 90-pixel view.
            Rect viewport = new Rect(0, 0, Screen.width - 30, 20 * commandList.Count);
            scroll = GUI.BeginScrollView(new Rect(0, y + 5f, Screen.width, 90), scroll, viewport);
            for (int i = 0; i < commandList.Count; i++)
            {
                // Casting to the shared base reads format and description for both plain and
                // generic commands.
                var command = commandList[i] as DebugCommandBase;
                GUI.Label(new Rect(5, 20 * i, viewport.width - 100, 20), $"{command.commandFormat} - {command.commandDescription}");
            }
            GUI.EndScrollView();
            y += 100;
        }
        // TextField returns the edited text, and assigning it back is what keeps keyboard input
        // between frames.
        input = GUI.TextField(new Rect(10f, y + 5f, Screen.width - 20f, 20f), input);
    }
    void HandleConsoleToggle()
    {
        showConsole = !showConsole;
        // The game state follows visibility, so the OVERWORLD/CHEAT_CONSOLE check in OnInputAction
        // keeps passing while the console is open.
        StateManager.Instance().ChangeGameState(showConsole ? GameState.CHEAT_CONSOLE : GameState.OVERWORLD);
    }

    void HandleConsoleEnter()
    {
        // Empty input does nothing and leaves the console open.
        if (string.IsNullOrEmpty(input))
        {
            return;
        }

        // Words of the input; indexes 1 and 2 are the arguments for generic commands.
        string[] sentCommands = input.Split(' ');

        for (int i = 0; i < commandList.Count; i++)
        {
            if (commandList[i] as DebugCommandBase != null)
            {
                // This is a substring test on the whole input, not on the first word, and the loop
                // continues after a match, so every command whose id appears anywhere in the line
                // runs, in list order.
                if (input.Contains((commandList[i] as DebugCommandBase).commandId))
                {
                    var commandBase = commandList[i];
                    // The runtime type decides how arguments are taken: none, the second word
                    // parsed as int, or the second and third words rejoined.
                    if (commandBase is DebugCommand)
                    {
                        (commandList[i] as DebugCommand).Invoke();
                        continue;
                    }
                    else if (commandBase is DebugCommand<int>)
                    {
                        (commandList[i] as DebugCommand<int>).Invoke(int.Parse(sentCommands[1]));
                        continue;
                    }
                    else if (commandBase is DebugCommand<string>)
                    {
                        (commandList[i] as DebugCommand<string>).Invoke(sentCommands[1] + " " + sentCommands[2]);
                        continue;
                    }
                }
            }
        }
        // Whether or not anything matched, the input is cleared and the console closes back to
        // OVERWORLD.
        input = "";
        showConsole = false;
        StateManager.Instance().ChangeGameState(GameState.OVERWORLD);
    }
}
