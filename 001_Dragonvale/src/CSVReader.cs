/*
 * Parses CSV text into a string grid indexed [column, row]. SplitCsvGrid splits the text on
 * newlines and runs SplitCsvLine over every line twice, first to find the widest row and then to
 * fill the cells, turning doubled quotes into single ones.
 */
using System.Text.RegularExpressions;
using System.Linq;

public class CSVReader {

    public static string[,] SplitCsvGrid(string csvText)
    {
		string[] lines = csvText.Split("\n"[0]);
		
		// finds the max width of row
		int width = 0; 
		for (int i = 0; i < lines.Length; i++)
		{
			string[] row = SplitCsvLine(lines[i]);
			width = UnityEngine.Mathf.Max(width, row.Length);
		}

		// creates new 2D string grid to output to
		string[,] outputGrid = new string[width + 1, lines.Length + 1];
		// The grid has one spare column and one spare row. Those spare cells, and cells past the
		// end of a short row, stay null.
		for (int y = 0; y < lines.Length; y++)
		{
			string[] row = SplitCsvLine(lines[y]);
			for (int x = 0; x < row.Length; x++) 
			{
				outputGrid[x, y] = row[x];
				
				// replace "" with " in the output
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
			}
		}
		
		return outputGrid;
	}
    
	public static string[] SplitCsvLine(string line)
	 {
        // Each match is an empty field, a quoted field returned without its outer quotes, or an
        // unquoted run. An empty line gives no fields.
        return (
			from Match m in Regex.Matches(line, "(((?<x>(?=[,\\r\\n]+))|\"(?<x>([^\"]|\"\")+)\"|(?<x>[^,\\r\\n]+)),?)", RegexOptions.ExplicitCapture)
			select m.Groups[1].Value
		).ToArray();
	}	
}
