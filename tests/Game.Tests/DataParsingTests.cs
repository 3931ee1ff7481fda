/*
 * Checks that GetKeyValuePairs keeps only entries with exactly one separator, dropping "b" and
 * "c=3=4" but keeping the order of "a" and "d".
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataParsingTests
{
  [Fact]
  public void KeyValuePairsSkipMalformedEntries()
  {
    Dictionary<string, string> values = StringDataHelpers.GetKeyValuePairs("a=1;b;c=3=4;d=4", ';', '=');
    Assert.Equal(new[] { "a", "d" }, new List<string>(values.Keys).ToArray());
    Assert.Equal("4", values["d"]);
  }
}
