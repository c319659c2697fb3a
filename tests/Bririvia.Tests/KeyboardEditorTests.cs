extern alias KeyboardEditor;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Bririvia.Tests
{
    public class KeyboardEditorTests
    {
        [Fact]
        public void EditorResourcesHoldEveryStringTheDialogsRead()
        {
            // The dialogs take their captions, messages, import filter, backup suffix and name
            // formats from here; a missing entry makes, for one, adding a colour set throw.
            var resources = typeof(KeyboardEditor::Bririvia.KeyboardEditor.WaitTimeData).Assembly
                .GetType("Bririvia.KeyboardEditor.Properties.Resources");
            var strings = resources.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(property => property.PropertyType == typeof(string)).ToList();

            Assert.Equal(19, strings.Count);
            foreach (var property in strings)
            {
                Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }
        }
    }
}
