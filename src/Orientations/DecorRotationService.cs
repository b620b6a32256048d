/*
 * Maps a four-character wall neighbour pattern to a wall shape plus a yaw angle. It tries each
 * left rotation of the pattern against a fixed table of canonical shapes.
 */
using System.Collections.Generic;

namespace Orientations
{
    public class DecorRotationService
    {
        private Dictionary<string, DecorOrientation> _possibleWallOrientations;


        public DecorRotationService()
        {
            InitializeWallOrientations();
        }

        /// <summary>
        /// Tries the pattern, then up to three left shifts, and rotation i gives -90·i degrees. For
        /// "0100", the code tries "1000", then "0001", then "0010", which matches EndWall at i = 3
        /// and returns -270. Every four-character string of 0s and 1s hits one of the six table
        /// entries. Other lengths or characters return (null, 0).
        /// </summary>
        public (DecorOrientation? orientation, float rotation) ParseRotation(string binary)
        {
            // we parse wall binary as following:
            // 0000
            // left top right bottom
            for (int i = 0; i < 4; i++)
            {
                if (_possibleWallOrientations.TryGetValue(binary, out var orientation))
                {
                    return (orientation, i * -90);
                }

                binary = ShiftBitsLeft(binary);
            }

            return (null, 0);
        }
        
        /// <summary>
        /// Moves the first character to the end, so "0011" becomes "0110".
        /// </summary>
        private string ShiftBitsLeft(string binary)
        {
            return binary.Substring(1, binary.Length - 1) + binary.Substring(0, 1);
        }

        private void InitializeWallOrientations()
        {
            _possibleWallOrientations = new Dictionary<string, DecorOrientation>()
            {
                // plain wall is default
                { "0000", DecorOrientation.StandaloneWall },
                // end wall if only one hitbox encountered
                { "0010", DecorOrientation.EndWall },
                { "0101", DecorOrientation.StraightWall },
                { "1111", DecorOrientation.CrossWall },
                { "0111", DecorOrientation.TWall },
                { "0011", DecorOrientation.LWall },
            };
        }
    }
}
