using System.Collections.Generic;
using RensaTro;
using RensaTro.Audio;
using RensaTro.UI.Tooltip;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The HUD's other parts and the UI services, as the scenes hold them: the minimap with its camera, the cheat
    /// console, the debug overlay, the button and music clips (blank), the text tooltip and the sound effects source.
    /// </summary>
    public static class HudParts
    {
        /// <summary>UIScene: the minimap, the cheat console, the debug overlay and the HUD buttons' click sound.</summary>
        public static void Build(Transform canvas, GlobalResourcesUIController hud, UIManager ui)
        {
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            MiniMap(ui.minimap);
            Ui.Add<CheatConsoleController>("CheatConsole").Set("worker", null);
            DebugOverlay(canvas);
            foreach (var button in hud.GetComponentsInChildren<Button>(true))
                button.gameObject.AddComponent<ButtonSFX>().SFX = Ui.Asset<AudioClip>("Audio/SFX/Click");
        }

        /// <summary>MainMenu: the sound effects source, the text tooltip under the tooltip manager.</summary>
        public static void Services()
        {
            var sound = Object.FindObjectOfType<SoundManager>();
            sound.EffectsSource = Ui.Add<AudioSource>("Effects", sound.transform);
            var tooltips = Object.FindObjectOfType<TooltipManager>();
            var tooltip = Ui.Add<TextTooltip>("TextTooltip", tooltips.transform, false);
            tooltip.rectTransform = tooltip.GetComponent<RectTransform>();
            tooltip.canvas = tooltips.gameObject.AddComponent<Canvas>();
            tooltip.headerField = Ui.Text("Header", tooltip.transform, "");
            tooltip.contentField = Ui.Text("Content", tooltip.transform, "");
            tooltip.layoutElement = tooltip.gameObject.AddComponent<LayoutElement>();
            tooltips.textTooltip = tooltip;
            ProgressParts.Tooltips(tooltips);
        }

        /// <summary>A level's camera rig: the minimap's camera, looking straight down on the rig's centre.</summary>
        public static void MiniMapCamera(CameraController rig)
        {
            var camera = Ui.Add<Camera>("MiniMap Camera", rig.transform);
            camera.orthographic = true;
            camera.orthographicSize = 10;
            camera.transform.localPosition = new Vector3(0, 60, 0);
            camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
            rig.minimap_Transform = camera.transform;
        }

        /// <summary>A level's music: a clip for the day, one for the evening and one for the night.</summary>
        public static List<ClipInfo> Playlist(Scenes level) => new List<ClipInfo>
        {
            new ClipInfo { Audio = Ui.Asset<AudioClip>("Audio/Music/" + level + "Day"), TimeAllowed = new Vector2(0.25f, 0.75f) },
            new ClipInfo { Audio = Ui.Asset<AudioClip>("Audio/Music/" + level + "Evening"), TimeAllowed = new Vector2(0.75f, 1f) },
            new ClipInfo { Audio = Ui.Asset<AudioClip>("Audio/Music/" + level + "Night"), TimeAllowed = new Vector2(0f, 0.25f) }
        };

        /// <summary>
        /// The minimap in the screen's bottom right corner: the image the minimap camera renders to, zoom and heat map
        /// buttons. Its camera is the scene's second one (MiniMapController finds it).
        /// </summary>
        private static void MiniMap(GameObject minimap)
        {
            var rect = minimap.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(256, 256);
            rect.position = new Vector3(1780, 140, 0);
            var controller = minimap.AddComponent<MiniMapController>();
            controller.rawImage = Ui.Add<RawImage>("Map", minimap.transform);
            controller.rawImage.rectTransform.sizeDelta = rect.sizeDelta;
            controller.rawImage.texture = new Texture2D(256, 256);
            controller.zoomInButton = Ui.TextButton("ZoomIn", minimap.transform, "+");
            controller.zoomOutButton = Ui.TextButton("ZoomOut", minimap.transform, "-");
            controller.toggleHeatMapButton = Ui.TextButton("HeatMap", minimap.transform, "Heat map");
            controller.Set("miniMapCamera", null).Set("floorLayerMask", (LayerMask)1).Set("openWikiButton", null);
        }

        /// <summary>The debug overlay, shown in a build that allows debugging.</summary>
        private static void DebugOverlay(Transform canvas)
        {
            var debug = Ui.Add<DebugInformation>("Debug", canvas);
            var on = Object.FindObjectOfType<BuildFeatureManager>().DebugAllowed;
            debug.showMousePosition = debug.showPathfindingInformation = debug.showButtons = on;
            debug.mousePositionLabel = Ui.Text("Mouse", debug.transform, "");
            debug.pathfindingInformationLabel = Ui.Text("Pathfinding", debug.transform, "");
            debug.workerInformationLabel1 = Ui.Text("Worker1", debug.transform, "");
            debug.workerInformationLabel2 = Ui.Text("Worker2", debug.transform, "");
            debug.workerInformationLabel3 = Ui.Text("Worker3", debug.transform, "");
            debug.workerInformationLabel4 = Ui.Text("Worker4", debug.transform, "");
            debug.workerInformationLabel5 = Ui.Text("Worker5", debug.transform, "");
            debug.addItemsToHarbor = Ui.TextButton("AddItemsToHarbor", debug.transform, "Add items to harbor");
        }
    }
}
