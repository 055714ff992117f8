/*
 * Stores a recorded run of the sphere (its model, handling, top speed, duration and three sampled
 * vector tracks) and converts it to and from a text form. Encode writes fourteen '#'-separated
 * fields; each track is a '|'-separated list of vectors whose components are scaled by ten to the
 * power of the precision, rounded to integers and joined by ','. The string constructor parses the
 * same fields in the same order, and any failure yields an empty, invalid record instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Fenlano
{
    public class GameRecord
    {
        public FenlanoSphereModels sphereModel;
        public float sphereHandling;
        public float sphereTopSpeed;

        public float gameTimeInSeconds;
        public List<Vector3> positions;
        public List<Vector3> angularVelocities;
        public List<Vector3> groundNormals;

        /// <summary>
        /// Rezolution values pass through Encode and decoding unchanged but aren't used to decode;
        /// precision is the count of decimal digits each vector component keeps.
        /// </summary>
        public int formatVersion = 1;
        public int positionRezolution = 1;
        public int positionPrecision = 3;
        public int angularVelocityRezolution = 1;
        public int angularVelocityPrecision = 3;
        public int groundNormalRezolution = 1;
        public int groundNormalPrecision = 3;

        /// <summary>
        /// The three delimiters nest from outer to inner, so none may appear inside a number they
        /// separate; integer components can't contain them, and the culture-formatted floats sit
        /// only in '#'-separated fields.
        /// </summary>
        const char delimiterProps = '#';
        const char delimiterArray = '|';
        const char delimiterVector3 = ',';

        public bool isValid { get; private set; }

        public GameRecord()
        {
            positions = new List<Vector3>();
            angularVelocities = new List<Vector3>();
            groundNormals = new List<Vector3>();
            isValid = true;
        }

        public GameRecord(byte[] data) : this(Encoding.ASCII.GetString(data)){

        }

        public GameRecord(string encoded)
        {
            try
            {
                // Indices 0 to 13 must match the order of the array in Encode, so adding a field
                // means changing both places.
                var parts = encoded.Split(delimiterProps);
                formatVersion = int.Parse(parts[0]);
                // The cast accepts any integer, including one with no named enum member.
                sphereModel = (FenlanoSphereModels)int.Parse(parts[1]);
                // Formatting in Encode uses the current culture, so parsing accepts either a comma
                // or a dot as the decimal separator.
                sphereHandling = float.Parse(parts[2].Replace(',', '.'), CultureInfo.InvariantCulture);
                sphereTopSpeed = float.Parse(parts[3].Replace(',', '.'), CultureInfo.InvariantCulture);
                gameTimeInSeconds = float.Parse(parts[4].Replace(',', '.'), CultureInfo.InvariantCulture);

                positionRezolution = int.Parse(parts[5]);
                positionPrecision = int.Parse(parts[6]);
                // Each precision is parsed before its list because decoding divides by ten to that
                // power.
                positions = DecodeVector3List(parts[7], positionPrecision);

                angularVelocityRezolution = int.Parse(parts[8]);
                angularVelocityPrecision = int.Parse(parts[9]);
                angularVelocities = DecodeVector3List(parts[10], angularVelocityPrecision);

                groundNormalRezolution = int.Parse(parts[11]);
                groundNormalPrecision = int.Parse(parts[12]);
                groundNormals = DecodeVector3List(parts[13], groundNormalPrecision);
                isValid = true;
            }
            catch(Exception e)
            {
                // Reached on any exception, such as fewer than fourteen parts or a malformed
                // number; scalar fields parsed before the failure keep their values, and only the
                // lists are replaced.
                Debug.Log("Game Record not valid: " + e + "\n" + encoded);
                positions = new List<Vector3>();
                angularVelocities = new List<Vector3>();
                groundNormals = new List<Vector3>();
                isValid = false;
            }

        }

        /// <summary>
        /// Only the sample lists are emptied; model, speeds, time, format settings and isValid are
        /// left as they are.
        /// </summary>
        public void Clear()
        {
            positions.Clear();
            angularVelocities.Clear();
            groundNormals.Clear();
        }

        public string Encode()
        {
            var parts = new string[]
            {
                formatVersion.ToString(),
                ((int)sphereModel).ToString(),
                sphereHandling.ToString("F5"),
                sphereTopSpeed.ToString("F5"),
                gameTimeInSeconds.ToString("F3"),

                positionRezolution.ToString(), 
                positionPrecision.ToString(), 
                EncodeVector3List(positions, positionPrecision),

                angularVelocityRezolution.ToString(),
                angularVelocityPrecision.ToString(),
                EncodeVector3List(angularVelocities, angularVelocityPrecision),

                groundNormalRezolution.ToString(),
                groundNormalPrecision.ToString(),
                EncodeVector3List(groundNormals, groundNormalPrecision)
            };

            return string.Join(delimiterProps.ToString(), parts);
        }

        public byte[] EncodeAsByteArray_UNUSED()
        {
            return Encoding.ASCII.GetBytes(Encode());
        }

        string EncodeVector3List(List<Vector3> list, int precision)
        {
            var encoded = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                encoded[i] = EncodeVector3(list[i], precision);
            }
            // An empty list yields an empty string, and decoding that string splits into one empty
            // token that int.Parse rejects, so a record with an empty track reads back as invalid.
            return string.Join(delimiterArray.ToString(), encoded);
        }

        List<Vector3> DecodeVector3List(string encoded, int precision)
        {
            var result = new List<Vector3>();
            var parts = encoded.Split(delimiterArray);
            foreach (var part in parts)
            {
                result.Add(DecodeVector3(part, precision));
            }
            return result;
        }

        string EncodeVector3(Vector3 vector, int precision)
        {
            // With precision 3 the vector (1.25, -0.5, 2) is written as 1250,-500,2000; anything
            // finer than a thousandth is lost to rounding.
            var deltaScale = Mathf.Pow(10, precision);
            var sb = new StringBuilder();
            sb.Append(Mathf.RoundToInt(vector.x * deltaScale));
            sb.Append(delimiterVector3);
            sb.Append(Mathf.RoundToInt(vector.y * deltaScale));
            sb.Append(delimiterVector3);
            sb.Append(Mathf.RoundToInt(vector.z * deltaScale));
            return sb.ToString();
        }

        Vector3 DecodeVector3(string encoded, int precision)
        {
            var deltaScale = Mathf.Pow(10, precision);
            var parts = encoded.Split(delimiterVector3);
            var vector = Vector3.zero;
            // Dividing by the same power of ten undoes Encode's scaling: 1250 with precision 3
            // gives 1.25.
            vector.x = (float)int.Parse(parts[0]) / deltaScale;
            vector.y = (float)int.Parse(parts[1]) / deltaScale;
            vector.z = (float)int.Parse(parts[2]) / deltaScale;
            return vector;
        }

    }
}
