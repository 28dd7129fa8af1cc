/*
 * Splits a PascalCase name into space-separated words for display.
 */
using System.Collections.Generic;

namespace AquaMaster.App
{
  public static class CsvExportingHelper
  {
    public static string GetReadableName(this string name)
    {
      // Names under two characters, including null, return empty.
      if (string.IsNullOrEmpty(name) || name.Length < 2)
      {
        return string.Empty;
      }
      var indexes = new List<int>();
      for (var i = 1; i < name.Length; i++)
      {
        if (name[i] <= 90 && name[i] >= 65 && name[i - 1] != '_')
        {
          indexes.Add(i);
        }
      }
      var length = 0;
      var resultName = name;
      foreach (var i in indexes)
      {
        // Shift each original index by the inserts made so far, so "WaterLevel" becomes "Water
        // Level".
        resultName = resultName.Insert(i + length, " ");
        length++;
      }
      return resultName;
    }
  }
}
