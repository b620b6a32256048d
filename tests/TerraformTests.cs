/*
 * Starts the grid test scene twice from scratch and checks that each run leaves three objects
 * named Cube at the same positions, so the seeded generation repeats exactly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TerraformTests
    {
        /// <summary>
        /// Positions of every Transform named Cube, in the order FindObjectsOfType returns them.
        /// </summary>
        private static Vector3[] Cubes() =>
            Object.FindObjectsOfType<Transform>().Where(t => t.name == "Cube").Select(t => t.position).ToArray();

        [Fact]
        public void TheTerraformDebugSceneGeneratesTheSeededWorldAndMarksTheStartAndShipmentPositions()
        {
            Vector3[] Run()
            {
                Engine.Start(firstScene: "GridTestScene");
                Engine.Run("frames 300");
                return Cubes();
            }

            var cubes = Run();
            Assert.Equal(3, cubes.Length);
            Assert.True(World.Instance.IsWorldCreated);
            // Comparing whole arrays also requires the same order.
            Assert.Equal(cubes, Run());
        }
    }
}
