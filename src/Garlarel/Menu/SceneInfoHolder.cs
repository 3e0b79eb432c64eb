/*
 * Keeps the chosen scene paths alive across scene loads and switches between the "Menu" and
 * "MainScene" scenes. At start, command-line arguments pick one of three paths: open one scene
 * file directly, remember a menu folder, or load the main scene with nothing held. Each frame it
 * polls the controllers. In the menu the secondary button holds the item picked by ScenePicking.
 * In the main scene the primary button returns to the menu.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace Garlarel.Menu
{
    public class SceneInfoHolder : MonoBehaviour
    {
        private enum Scene
        {
            Main, Menu
        }

        /// <summary>
        /// The scene this holder last asked for. Awake sets it to Menu, so button handling reads
        /// menu picks until a load switches it.
        /// </summary>
        private Scene _scene;
        private List<InputDevice> _devices;

        public string JScene { get; private set; }
        public string Resources { get; private set; }
        public bool InfoHolded { get; private set; }
        public static SceneInfoHolder Instance { get; private set; }
        public string SceneFolder { get; set; }

        private void Awake()
        {
            // The Menu scene holds a holder of its own; once one is kept across loads, the
            // scene's copy is dropped, so only one polls the controllers.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            InfoHolded = false;

            DontDestroyOnLoad(gameObject);

            if (Instance == null)
            {
                Instance = this;
            }

            _scene = Scene.Menu;
        }

        private void Start()
        {
            _devices = new List<InputDevice>();
            // Controllers are gathered once here, so a controller connected later is never polled.
            InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Controller, _devices);

            var args = System.Environment.GetCommandLineArgs();

            // For the argument "D:/scenes/Room_1.jscene" the resources folder is
            // "D:/scenes/Room_1". If that folder is missing, no scene is loaded.
            if (args.Length == 2 && File.Exists(args[1]))
            {
                var scenePath = Path.GetFullPath(args[1]);
                var resources = Path.GetDirectoryName(scenePath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(scenePath);

                if (Directory.Exists(resources))
                    HoldScene(scenePath, resources);
            }
            else if (args.Length == 3 && args[1] == "--menu" && Directory.Exists(args[2]))
            {
                Debug.LogError("menu selected");
                // No scene is loaded on this path. Setting SceneFolder also lets the primary
                // button bring the menu back later.
                Instance.SceneFolder = Path.GetFullPath(args[2]);
            }
            else
            {
                // With no usable arguments the main scene opens and InfoHolded stays false.
                RunServer();
            }
        }

        public void HoldScene(string jscene, string resources)
        {
            InfoHolded = true;
            JScene = jscene;
            Resources = resources;

            RunServer();
        }

        private void Update()
        {
            foreach (var device in _devices)
            {
                if (_scene == Scene.Menu)
                {
                    // Needs ScenePicking.Instance to exist in the loaded scene while the state is
                    // Menu.
                    var selectableItem = Navigation.ScenePicking.Instance.PickedScene;
                    if (device.TryGetFeatureValue(CommonUsages.secondaryButton, out var value) && value &&
                        selectableItem != null)
                    {
                        HoldScene(selectableItem.Parent.JScene, selectableItem.Parent.ResourcesPath);
                    }
                }
                else if(Instance.SceneFolder != null && device.TryGetFeatureValue(CommonUsages.primaryButton, out var value2) && value2)
                {
                    // Only allowed when a menu folder was given on the command line, because
                    // otherwise there is no menu to return to.
                    LoadMenu();
                }
            }
        }

        public void LoadMenu()
        {
            _scene = Scene.Menu;
            SceneManager.LoadScene("Menu");
        }

        public void RunServer()
        {
            _scene = Scene.Main;
            SceneManager.LoadScene("MainScene");
        }
    }
}
