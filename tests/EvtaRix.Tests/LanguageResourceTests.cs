/*
 * Checks that each JPGui language resource has non-empty text for every key that the source code
 * passes as a literal to GetString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace EvtaRix.Tests
{
    /// <summary>
    /// Every screen reads its texts with GetString from the language chosen in LanguageSetting.
    /// </summary>
    public class LanguageResourceTests
    {
        public static IEnumerable<object[]> Languages()
        {
            yield return new object[] { "JPGui.Resources.Languages.English" };
            yield return new object[] { "JPGui.Resources.Languages.Chinese" };
        }

        [Theory]
        [MemberData(nameof(Languages))]
        public void EveryKeyTheCodeReadsHasText(string language)
        {
            string root = TestFolder.RepositoryRoot();
            Assembly gui = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JPGui.exe"));
            ResourceManager resources = new ResourceManager(language, gui);

            // Scans every .cs file under src except designer files. Keys built at run time are not
            // found by this pattern.
            List<string> keys = Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".Designer.cs"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "GetString\\(\"([A-Za-z0-9_]+)\"").Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Distinct()
                .ToList();

            // Guards against a scan that finds nothing, which would let the next check pass with
            // nothing to test.
            Assert.NotEmpty(keys);
            // ResourceManager.GetString gives null for a key the resources lack.
            Assert.DoesNotContain(keys, k => string.IsNullOrEmpty(resources.GetString(k)));
        }
    }
}
