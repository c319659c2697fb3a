using System;
using System.Collections.Generic;
using System.Linq;

namespace Bririvia.Keyboard.Common
{
    /// <summary>
    /// 記録に使うカメラの選択の補助
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// The eye trackers this application supports are cameras too, but they cannot film the
        /// user: cameras whose name holds one of these are left out.
        /// </summary>
        private static readonly string[] IgnoreCameraNames = { "Eye Tribe", "EyeTribe", "EyeTech", "TM5", "Tobii" };

        /// <summary>
        /// カメラの一覧 (名前, ID) から視線入力装置のカメラを除きます。
        /// </summary>
        public static IList<Tuple<string, string>> FilterIgnoreCamera(IList<Tuple<string, string>> cameras)
        {
            return cameras.Where(camera => !IgnoreCameraNames.Any(name => camera.Item1.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        /// <summary>
        /// ID が cameraID のカメラを返します。見つからない (未選択の) ときは先頭のカメラ、一覧が空のときは null を返します。
        /// </summary>
        public static Tuple<string, string> SelectCamera(IList<Tuple<string, string>> cameras, string cameraID)
        {
            return cameras.FirstOrDefault(camera => camera.Item2 == cameraID) ?? cameras.FirstOrDefault();
        }
    }
}
