using UnityEngine;

/// <summary>
/// Level map loaded from a level text file.
/// </summary>
public class LevelData {

    /// <summary>
    /// Number of layers (z).
    /// </summary>
    public int layers;

    /// <summary>
    /// Number of cells in each row (x).
    /// </summary>
    public int columns;

    /// <summary>
    /// Number of rows in each layer (y).
    /// </summary>
    public int rows;

    /// <summary>
    /// Tile map indexed [x, y, z]; <c>true</c> where a tile's corner cell is.
    /// </summary>
    public bool[, , ] map;

    /// <summary>
    /// Parses a level file: first line "layers columns rows", then the layers
    /// from the bottom, each <c>rows</c> lines of <c>columns</c> characters
    /// with '1' where a tile's corner cell is. Blank lines and '\r' are ignored.
    /// </summary>
    public LevelData(TextAsset levelFile) {
        string[] lines = levelFile.text.Split('\n');
        int row = -1;
        foreach(string line in lines) {
            if(line.Trim().Length==0) {
                continue;
            }
            if(row<0) {
                string[] header = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                layers=int.Parse(header[0]);
                columns=int.Parse(header[1]);
                rows=int.Parse(header[2]);
                map=new bool[columns, rows, layers];
            } else {
                int y = row%rows;
                int z = row/rows;
                if(z>=layers) {
                    break;
                }
                for(int x=0; x<columns && x<line.Length; x++) {
                    map[x, y, z]=line[x]=='1';
                }
            }
            row++;
        }
    }
}
