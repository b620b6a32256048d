using System;
using System.Collections.Generic;
using System.Linq;
using Orientations;

namespace Rotations
{
    public class RoadRotationService
    {
        private Dictionary<string, RoadOrientation> possibleRoadOrientations;


        public RoadRotationService()
        {
            InitializeRoadOrientations();
        }

        /// <summary>
        /// Input is two four-character groups split by one space, such as "0000 0101". Example:
        /// "1111 0010" simplifies to "0000 0010", which is EndRoad at 0. "0000 1010" matches
        /// StraightRoad after one shift, giving -90. A pair of groups that no turn puts in the
        /// table gives (null, 0).
        /// </summary>
        public (RoadOrientation? orientation, float rotation) ParseRotation(string binary)
        {
            // we parse wall binary as following:
            // 0000 wall type
            // 1111 actual hitboxes
            // left top right bottom
            binary = SimplifyBinary(binary);
            for (int i = 0; i < 4; i++)
            {
                // The first of the four turns that hits a key wins, so lower turns come first.
                if (possibleRoadOrientations.TryGetValue(binary, out var orientation))
                {
                    return (orientation, i * -90);
                }

                binary = ShiftBitsLeft(binary);
            }

            return (null, 0);
        }

        /// <summary>
        /// Both groups are turned together, so the type bits stay lined up with the sides they
        /// describe. Input without a space fails at splitBinary[1].
        /// </summary>
        private string ShiftBitsLeft(string binary)
        {
            var splitBinary = binary.Split(' ');

            var wallType = splitBinary[0].Substring(1, splitBinary[0].Length - 1) + splitBinary[0].Substring(0, 1);
            var wallHitboxes = splitBinary[1].Substring(1, splitBinary[1].Length - 1) + splitBinary[1].Substring(0, 1);
            
            return wallType + " " + wallHitboxes;
        }

        /// <summary>
        /// This function transforms binary string of current connections to the simplified one
        /// So for example if we have 1111 0000 (standalone road with all connections active)
        /// we will transform it into 0000 0000 (standalone road that is not connected to anything)
        /// and later on it will lead to having road as standalone
        /// without any conversions like 'end road with end bumper turned towards empty spot'
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        private string SimplifyBinary(string binary)
        {
            var splitBinary = binary.Split(' ');

            var wallHitboxes = splitBinary[1];

            // With zero or one connection, or a straight line, the type bits cannot change the
            // piece, so they are cleared. This keeps those shapes down to the few keys with a
            // "0000" prefix.
            if (wallHitboxes.Count(c => c == '1') <= 1 || splitBinary[1].Equals("0101") || splitBinary[1].Equals("1010"))
            {
                return "0000 " + splitBinary[1];
            }

            return binary;
        }

        private void InitializeRoadOrientations()
        {
            // A key must use exactly this form, "tttt hhhh". Only the listed turn of each shape is
            // needed, because ParseRotation tries all four.
            possibleRoadOrientations = new Dictionary<string, RoadOrientation>()
            {
                // first 4 bytes are type and last 4 bytes are connections around
                { "0000 0000", RoadOrientation.StandaloneRoad }, // standalone road no connections
                { "0000 0010", RoadOrientation.EndRoad },
                { "0000 0101", RoadOrientation.StraightRoad },
                { "0000 1111", RoadOrientation.CrossRoad },
                
                // full roads
                { "1111 1111", RoadOrientation.FullRoad }, // road with connections from each side
                { "1101 1111", RoadOrientation.OneCornerRoad },
                { "0011 1111", RoadOrientation.TwoCornersRoad },
                { "1010 1111", RoadOrientation.TwoCornersRoadDiagonal },
                { "0010 1111", RoadOrientation.ThreeCornersRoad },
                
                // T roads
                { "0000 0111", RoadOrientation.TRoad },
                { "0100 0111", RoadOrientation.TRoad },
                { "1000 0111", RoadOrientation.TRoad },
                { "1100 0111", RoadOrientation.TRoad },

                // single side roads
                { "0011 0111", RoadOrientation.SingleSideRoad },
                { "0111 0111", RoadOrientation.SingleSideRoad },
                { "1011 0111", RoadOrientation.SingleSideRoad },
                { "1111 0111", RoadOrientation.SingleSideRoad },
                
                // corner side roads
                { "0010 1110", RoadOrientation.CornerSideRoad },
                { "0011 1110", RoadOrientation.CornerSideRoad },
                { "1010 1110", RoadOrientation.CornerSideRoad },
                { "1011 1110", RoadOrientation.CornerSideRoad },
                
                { "0100 1110", RoadOrientation.CornerSideRoadMirror },
                { "1100 1110", RoadOrientation.CornerSideRoadMirror },
                { "0101 1110", RoadOrientation.CornerSideRoadMirror },
                { "1101 1110", RoadOrientation.CornerSideRoadMirror },

                { "0000 0011", RoadOrientation.LRoad },
                { "1000 0011", RoadOrientation.LRoad },
                { "0010 0011", RoadOrientation.LRoad },
                { "0100 0011", RoadOrientation.LRoad },
                { "0110 0011", RoadOrientation.LRoad },
                { "1100 0011", RoadOrientation.LRoad },
                { "1110 0011", RoadOrientation.LRoad },
                { "1010 0011", RoadOrientation.LRoad },
                
                { "1000 1001", RoadOrientation.LFullRoad },
                { "1001 1001", RoadOrientation.LFullRoad },
                { "1100 1001", RoadOrientation.LFullRoad },
                { "1010 1001", RoadOrientation.LFullRoad },
                { "1011 1001", RoadOrientation.LFullRoad },
                { "1101 1001", RoadOrientation.LFullRoad },
                { "1110 1001", RoadOrientation.LFullRoad },
                { "1111 1001", RoadOrientation.LFullRoad },
            };
        }
    }
}
