/*
 * Turns XML frame elements from the eye tracker into plain data objects. EyeGazeData.Create reads
 * a frame's time, fix, state, raw and average gaze points, and the two eyes. It hands each eye to
 * PupilData.Create, which uses EyePoint.Create for integer points and EyePointF.Create for the
 * float pupil centre. Every reader looks up a named child and skips it when absent, so missing
 * data leaves defaults, while malformed text makes the parse throw.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    public struct EyePoint
    {
        public int X { get; set; }
        public int Y { get; set; }

        /// <summary>
        /// Parses each coordinate as a double with the invariant culture and casts it to int, which
        /// truncates toward zero: "512.8" becomes 512 and "-3.7" becomes -3. A missing x or y stays
        /// 0, and non-numeric text throws FormatException.
        /// </summary>
        public static EyePoint Create(XElement pointElement)
        {
            EyePoint createdPoint = new EyePoint();
            XElement xElement = pointElement.Element("x");
            if (xElement != null)
            {
                createdPoint.X = (int)double.Parse(xElement.Value, CultureInfo.InvariantCulture);
            }
            XElement yElement = pointElement.Element("y");
            if (yElement != null)
            {
                createdPoint.Y = (int)double.Parse(yElement.Value, CultureInfo.InvariantCulture);
            }
            return createdPoint;
        }
    }

    public struct EyePointF
    {
        public float X { get; set; }
        public float Y { get; set; }

        public static EyePointF Create(XElement pointElement)
        {
            EyePointF createdPoint = new EyePointF();
            XElement xElement = pointElement.Element("x");
            if (xElement != null)
            {
                // The tracker writes '.' as the decimal separator whatever the machine's culture.
                // A missing element leaves the value at 0.
                createdPoint.X = float.Parse(xElement.Value, CultureInfo.InvariantCulture);
            }
            XElement yElement = pointElement.Element("y");
            if (yElement != null)
            {
                createdPoint.Y = float.Parse(yElement.Value, CultureInfo.InvariantCulture);
            }
            return createdPoint;
        }
    }

    public class PupilData
    {
        public PupilData() { }

        /// <summary>
        /// A missing raw or avg element leaves a zero point, a missing psize leaves Size at 0, and
        /// a missing pcenter leaves a zero EyePointF. Nothing here tells a missing value from a
        /// real zero.
        /// </summary>
        public static PupilData Create(XElement pupilDataElement)
        {
            PupilData pupilData = new PupilData();

            XElement rawElement = pupilDataElement.Element("raw");
            if (rawElement != null)
            {
                pupilData.RawPosition = EyePoint.Create(rawElement);
            }

            XElement averageElement = pupilDataElement.Element("avg");
            if (averageElement != null)
            {
                pupilData.AveragePosition = EyePoint.Create(averageElement);
            }

            XElement sizeElement = pupilDataElement.Element("psize");
            if (sizeElement != null)
            {
                pupilData.Size = float.Parse(sizeElement.Value, CultureInfo.InvariantCulture);
            }

            XElement positionElement = pupilDataElement.Element("pcenter");
            if (positionElement != null)
            {
                pupilData.CenterPosition = EyePointF.Create(positionElement);
            }


            return pupilData;
        }

        public EyePoint RawPosition { get; set; }
        public EyePoint AveragePosition { get; set; }
        public float Size { get; set; }
        public EyePointF CenterPosition { get; set; }
    }

    public class EyeGazeData
    {
        public EyeGazeData() {}

        /// <summary>
        /// Returns a new instance even when no child is present. LeftEye and RightEye stay null
        /// when their elements are missing, so readers must check them before dereferencing.
        /// </summary>
        public static EyeGazeData Create(XElement farameDataElement)
        {
            EyeGazeData eyeGazeData = new EyeGazeData();
            XElement timestampElement = farameDataElement.Element("time");
            if (timestampElement != null)
            {
                // Parsed with the current culture, unlike the coordinates, and as a 32-bit int; a
                // value outside the Int32 range throws OverflowException.
                eyeGazeData.TimeSpamp = int.Parse(timestampElement.Value);
            }

            XElement fixElement = farameDataElement.Element("fix");
            if (fixElement != null)
            {
                // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                // spaces, and throws on anything else, such as "1".
                eyeGazeData.IsFixed = bool.Parse(fixElement.Value);
            }

            XElement stateElement = farameDataElement.Element("state");
            if (stateElement != null)
            {
                // The integer is cast to GazeState with no range check, so any combination of bits
                // is kept; callers test single flags with a bitwise AND.
                eyeGazeData.State = (GazeState)int.Parse(stateElement.Value);
            }

            XElement rawElement = farameDataElement.Element("raw");
            if (rawElement != null)
            {
                eyeGazeData.RawPosition = EyePoint.Create(rawElement);
            }

            XElement averageElement = farameDataElement.Element("avg");
            if (averageElement != null)
            {
                eyeGazeData.AveragePosition = EyePoint.Create(averageElement);
            }

            XElement leftEyeElement = farameDataElement.Element("lefteye");
            if (leftEyeElement != null)
            {
                eyeGazeData.LeftEye = PupilData.Create(leftEyeElement);
            }

            XElement rightEyeElement = farameDataElement.Element("righteye");
            if (rightEyeElement != null)
            {
                eyeGazeData.RightEye = PupilData.Create(rightEyeElement);
            }

            return eyeGazeData;
        }

        public Int32 TimeSpamp { get; set; }
        public Boolean IsFixed { get; set; }
        public GazeState State { get; set; }
        public EyePoint RawPosition { get; set; }
        public EyePoint AveragePosition { get; set; }
        public PupilData LeftEye { get; set; }
        public PupilData RightEye { get; set; }
    }
}
