/*
 * Checks three parts of the data library with xUnit. The first test saves layout settings for two
 * keyboards through KeyboardLayoutSettingManager and loads them back. The second checks how
 * FileTypeChecker sorts file names into kinds. The third checks the platform controller enums,
 * both in XML serialization of GameControllerElementValue and in their numeric match to
 * GameControllerElements. The layout test points XDG_DATA_HOME at a new, uniquely named temp
 * folder so that it starts with no saved file.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using Bririvia.Common;
using Bririvia.Data;
using Bririvia.Data.Keyboard;
using Xunit;

namespace Bririvia.Tests
{
    public class DataLibraryTests
    {
        [Fact]
        public void LayoutSettingsOfTwoKeyboardsLoadBackApart()
        {
            // The manager keeps its file under the local application data folder.
            string home = Path.Combine(Path.GetTempPath(), "layouts-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            var manager = KeyboardLayoutSettingManager.Instance;

            manager.Load();
            // The new folder holds no KeyboardLayouts.dat yet, so Load finds nothing and the
            // manager must stay uninitialized.
            Assert.False(manager.IsInitialized);

            manager.KeyboardNameForGaze = "/GamePad/PS4Pad.keyboard";
            manager.KeyboardPos = new Point(10, 20);
            manager.KeyboardSize = new Size(300, 200);
            // Position and size are stored per KeyboardNameForGaze. After this switch, 10,20 and
            // 300,200 stay under the PS4Pad entry, and the next position, 30,40, goes to
            // mine.keyboard.
            manager.KeyboardNameForGaze = "mine.keyboard";
            manager.KeyboardPos = new Point(30, 40);
            manager.Save();

            // The position changes after Save and before Load, so the assert below proves that
            // Load replaced it from the file rather than keeping the value in memory.
            manager.KeyboardPos = new Point(99, 99);
            manager.Load();

            Assert.True(manager.IsInitialized);
            Assert.Equal(new Point(30, 40), manager.KeyboardPos);
            // Switching back to the PS4Pad name must restore that keyboard's own position and size
            // from the loaded data. Both keyboards must end up in a single KeyboardLayouts.dat
            // somewhere under the temp folder.
            manager.KeyboardNameForGaze = "/GamePad/PS4Pad.keyboard";
            Assert.Equal(new Point(10, 20), manager.KeyboardPos);
            Assert.Equal(new Size(300, 200), manager.KeyboardSize);
            Assert.True(Directory.GetFiles(home, "KeyboardLayouts.dat", SearchOption.AllDirectories).Length == 1);
        }

        /// <summary>
        /// The extension is matched regardless of case, so PNG counts as an image. A name with no
        /// extension, or a null name, gives Other instead of throwing.
        /// </summary>
        [Theory]
        [InlineData("key.PNG", FileTypes.Image)]
        [InlineData("clip.mp4", FileTypes.Movie)]
        [InlineData("click.wav", FileTypes.Music)]
        [InlineData("notes.txt", FileTypes.Other)]
        [InlineData("noextension", FileTypes.Other)]
        [InlineData(null, FileTypes.Other)]
        public void FileTypeCheckerTellsKindsApart(string name, FileTypes expected)
        {
            Assert.Equal(expected, FileTypeChecker.GetFileType(name));
        }

        [Fact]
        public void ElementValueRoundTripsAndMapsToControllerBits()
        {
            var value = new GameControllerElementValue<PlayStation4Elements> { Element = PlayStation4Elements.Cross, Value = 100 };
            var serializer = new XmlSerializer(typeof(GameControllerElementValue<PlayStation4Elements>));
            var writer = new StringWriter();
            serializer.Serialize(writer, value);
            // XmlSerializer writes Element as an attribute holding the member name, not its
            // number.
            Assert.Contains("Element=\"Cross\"", writer.ToString());

            var read = (GameControllerElementValue<PlayStation4Elements>)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(PlayStation4Elements.Cross, read.Element);
            // Value is an sbyte, so it holds -128 to 127, and 100 round-trips unchanged.
            Assert.Equal((sbyte)100, read.Value);

            // Each platform member carries the bit of the same control in GameControllerElements,
            // and the keyboard converts by number.
            Assert.Equal(Bririvia.Game.GameControllerElements.B, (Bririvia.Game.GameControllerElements)read.Element);
            // Each platform enum must be based on long and must define every
            // GameControllerElements value except AnalogElements, so a cast by number always lands
            // on a defined member. Cross casting to B above shows that names may differ while the
            // numbers match.
            foreach (Type platform in new[] { typeof(XBox360Elements), typeof(XBoxOneElements), typeof(PlayStation3Elements), typeof(PlayStation4Elements), typeof(NintendoSwitchElements) })
            {
                Assert.Equal(typeof(long), Enum.GetUnderlyingType(platform));
                foreach (Bririvia.Game.GameControllerElements element in Enum.GetValues(typeof(Bririvia.Game.GameControllerElements)))
                {
                    if (element != Bririvia.Game.GameControllerElements.AnalogElements)
                        Assert.True(Enum.IsDefined(platform, (long)element), platform.Name + " lacks " + element);
                }
            }
        }
    }
}
