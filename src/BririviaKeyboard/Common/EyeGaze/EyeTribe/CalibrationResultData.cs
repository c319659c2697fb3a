/*
 * Builds an object model of a calibration result from its XML. CalibrationResultData.Create reads
 * the overall outcome and the three average-error values. It then hands each item under
 * calibpoints to CalibrationPointResult.Create, which reads a state, two points and three
 * CalibrationData triples filled by CalibrationData.Create. Each reader takes only direct children
 * by exact name and leaves a missing element at its default. A malformed value throws out of
 * Parse, so one bad number aborts the whole result.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Bririvia.Keyboard.Common.EyeGaze.EyeTribe
{
    /// <summary>
    /// 今回のキャリブレーションの結果そのもの
    /// </summary>
    public class CalibrationResultData
    {
        #region コンストラクタ代わり

        /// <summary>
        /// CalibrationResultのインスタンスを生成
        /// </summary>
        /// <param name="resultDataElement">getDataレスポンスのvaluesの子</param>
        /// <returns>CalibrationResultのインスタンス</returns>
        public static CalibrationResultData Create(XElement resultDataElement)
        {
            // The constructor gives the new instance an empty CalibrationPoints list, so the list
            // is never null even when calibpoints is missing.
            var calibResult = new CalibrationResultData();

            // <result> キャリブレーションの成否
            var calibxml_result = resultDataElement.Element("result");
            if (calibxml_result != null)
            {
                // bool.Parse ignores case and surrounding white space, so True and false in any
                // casing both parse, while 1 throws FormatException. Without the element, Result
                // stays false.
                calibResult.Result = bool.Parse(calibxml_result.Value);
            }

            // <deg> キャリブレーションの平均誤差(単位：度)
            var calibxml_deg = resultDataElement.Element("deg");
            if (calibxml_deg != null)
            {
                // The tracker writes '.' as the decimal separator, so the invariant culture reads
                // "0.5" the same on every machine.
                calibResult.AverageErrorDegrees = float.Parse(calibxml_deg.Value, CultureInfo.InvariantCulture);
            }

            // <degl> キャリブレーションの平均誤差(単位：度。左目)
            var calibxml_degl = resultDataElement.Element("degl");
            if (calibxml_degl != null)
            {
                // Missing per-eye elements leave these at 0, which a caller cannot tell apart from
                // a measured error of 0.
                calibResult.LeftEyesAverageErrorDegrees = float.Parse(calibxml_degl.Value, CultureInfo.InvariantCulture);
            }

            // <degr> キャリブレーションの平均誤差(単位：度。右目) 
            var calibxml_degr = resultDataElement.Element("degr");
            if (calibxml_degr != null)
            {
                calibResult.RightEyesAverageErrorDegrees = float.Parse(calibxml_degr.Value, CultureInfo.InvariantCulture);
            }

            // キャリブレーションポイントごとの処理順と個々のキャリブレーションデータ
            // <calibpoints>
            var calibxml_calibpoints = resultDataElement.Element("calibpoints");
            if (calibxml_calibpoints != null)
            {
                // Elements with the name item returns only direct children with that name, in
                // document order. CalibrationPoints therefore keeps the order of the items in the
                // XML and skips other children.
                foreach (var calibxml_item in calibxml_calibpoints.Elements("item"))
                {
                    // Each item becomes one entry, so duplicate items give duplicate entries. An
                    // exception from one item ends Create without returning the partly filled
                    // result.
                    calibResult.CalibrationPoints.Add(CalibrationPointResult.Create(calibxml_item));
                }
            }

            return calibResult;
        }

        /// <summary>
        /// Public, so an empty result can also be made directly: Result false, the three errors 0
        /// and an empty list.
        /// </summary>
        public CalibrationResultData()
        {
            this.CalibrationPoints = new List<CalibrationPointResult>();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// キャリブレーションの成否
        /// </summary>
        public bool Result
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションの平均誤差(単位：度)
        /// </summary>
        public float AverageErrorDegrees
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションの平均誤差(単位：度。左目)
        /// </summary>
        public float LeftEyesAverageErrorDegrees
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションの平均誤差(単位：度。右目)
        /// </summary>
        public float RightEyesAverageErrorDegrees
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションポイントごとの処理順と個々のキャリブレーションデータ
        /// </summary>
        public List<CalibrationPointResult> CalibrationPoints
        {
            get;
            // The private setter fixes which list the property holds, but callers can still add to
            // or remove from that list.
            private set;
        }

        #endregion
    }

    /// <summary>
    /// キャリブレーションポイントごとの処理順と個々のキャリブレーションデータ
    /// </summary>
    public class CalibrationPointResult
    {
        #region コンストラクタ代わり

        /// <summary>
        /// レスポンスXMLから生成
        /// </summary>
        /// <param name="dataElement"><item>1つ分</param>
        /// <returns>生成されたオブジェクト</returns>
        public static CalibrationPointResult Create(XElement dataElement)
        {
            // Each property starts at its type's default and is set only when its element exists.
            var result = new CalibrationPointResult();

            // int.Parse reads the number and the cast accepts any integer. A value that matches no
            // CalibrationPointState member is kept as that raw number.
            var calibxml_state = dataElement.Element("state");
            if (calibxml_state != null)
                result.State = (CalibrationPointState)int.Parse(calibxml_state.Value);

            var calibxml_cp = dataElement.Element("cp");
            if (calibxml_cp != null)
                result.Coordinates = EyePointF.Create(calibxml_cp);

            var calibxml_mecp = dataElement.Element("mecp");
            if (calibxml_mecp != null)
                result.MeanEstimatedCoordinates = EyePointF.Create(calibxml_mecp);

            // The three child names are passed in because each container uses its own: acd holds
            // ad, adl and adr; mepix holds mep, mepl and mepr; asdp holds asd, asdl and asdr.
            var calibxml_acd = dataElement.Element("acd");
            if (calibxml_acd != null)
                result.AccuracyDegrees = CalibrationData.Create(calibxml_acd, "ad", "adl", "adr");


            var calibxml_mepix = dataElement.Element("mepix");
            if (calibxml_mepix != null)
                result.MeanErrorPixels = CalibrationData.Create(calibxml_mepix, "mep", "mepl", "mepr");

            var calibxml_asdp = dataElement.Element("asdp");
            if (calibxml_asdp != null)
                result.AverageStandardDeviationPixels = CalibrationData.Create(calibxml_asdp, "asd", "asdl", "asdr");

            return result;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// キャリブレーションポイントの状態
        /// </summary>
        public CalibrationPointState State
        {
            get;
            set;
        }

        /// <summary>
        /// データ取得対象のキャリブレーションポイント座標
        /// </summary>
        public EyePointF Coordinates
        {
            get;
            set;
        }

        /// <summary>
        /// 推定された視線座標の平均
        /// </summary>
        public EyePointF MeanEstimatedCoordinates
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションポイント座標と実際の視線位置との誤差
        /// </summary>
        public CalibrationData AccuracyDegrees
        {
            get;
            set;
        }

        /// <summary>
        /// 実際の2つの視線位置の線形平均とキャリブレーションポイント座標間の平均誤差
        /// </summary>
        public CalibrationData MeanErrorPixels
        {
            get;
            set;
        }

        /// <summary>
        /// サンプルに対する標準偏差
        /// </summary>
        public CalibrationData AverageStandardDeviationPixels
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// 精度のデータ
    /// </summary>
    public struct CalibrationData
    {
        #region プロパティ

        /// <summary>
        /// キャリブレーションの誤差
        /// </summary>
        public float Value
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションの誤差(左目)
        /// </summary>
        public float LeftEyesValue
        {
            get;
            set;
        }

        /// <summary>
        /// キャリブレーションの誤差(右目)
        /// </summary>
        public float RightEyesValue
        {
            get;
            set;
        }

        #endregion

        #region コンストラクタ代わり

        /// <summary>
        /// レスポンスXMLから生成
        /// </summary>
        public static CalibrationData Create(XElement containerElement, string valueName, string leftEyesValueName, string rightEyesValueName)
        {
            // new CalibrationData() sets all three values to 0, and any missing child leaves its
            // value there.
            var resultData = new CalibrationData();

            var calibxml_value = containerElement.Element(valueName);
            if (calibxml_value != null)
            {
                // This parse uses the invariant culture, like the others. A non-numeric value
                // throws a FormatException.
                resultData.Value = float.Parse(calibxml_value.Value, CultureInfo.InvariantCulture);
            }

            var calibxml_left = containerElement.Element(leftEyesValueName);
            if (calibxml_left != null)
            {
                resultData.LeftEyesValue = float.Parse(calibxml_left.Value, CultureInfo.InvariantCulture);
            }

            var calibxml_right = containerElement.Element(rightEyesValueName);
            if (calibxml_right != null)
            {
                resultData.RightEyesValue = float.Parse(calibxml_right.Value, CultureInfo.InvariantCulture);
            }

            // The struct is returned by value, so each CalibrationPointResult property holds its
            // own copy. For the same reason, assigning to a member through such a property, as in
            // point.AccuracyDegrees.Value = 1, does not compile.
            return resultData;
        }

        #endregion
    }
}
