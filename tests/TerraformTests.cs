using System.Collections.Generic;
using System.Linq;
using Example;
using RensaTro.GridMap.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class TerraformTests
    {
        private static Vector3[] Cubes() =>
            Object.FindObjectsOfType<Transform>().Where(t => t.name == "Cube").Select(t => t.position).ToArray();

        [Fact]
        public void TheTerraformDebugSceneGeneratesTheSeededWorldAndMarksTheStartAndShipmentPositions()
        {
            Vector3[] Run()
            {
                Engine.Start();
                Engine.Run("click LanguageSelector/Selector/English");
                SceneManager.LoadScene((int)RensaTro.Scenes.Plains);
                Engine.Run("frames 1");
                var debug = new GameObject("TerraformDebug").AddComponent<TerraformDebug>();
                debug.startingBuildings = new List<BuildingDefinition>
                {
                    Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/RecreationArea.asset"),
                    Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/ArchitectAtelierAbandoned.asset")
                };
                Engine.Run("frames 300");
                return Cubes();
            }

            var cubes = Run();
            Assert.Equal(3, cubes.Length);
            Assert.True(World.Instance.IsWorldCreated);
            Assert.Equal(cubes, Run());
        }
    }
}
