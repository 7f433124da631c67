using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the route geometry from the server (g.gl.RoutePoints, RouteDistance) and its version in a
/// text file under Global.GetLocalFilePath(), so the server sends it again only when it changes.
/// File: the version, then one line per port pair from &lt; to:
/// from TAB to TAB distance TAB x TAB y TAB x TAB y ...
/// </summary>
public static class TextFileMgr
{
    static string RouteFilePath()
    {
        return Path.Combine(Global.GetLocalFilePath(), "route_info.txt");
    }

    // Returns the cached version, or 0 (a version the server never uses) with no cache.
    public static int LoadRouteInfo()
    {
        if (File.Exists(RouteFilePath()) == false)
            return 0;

        string[] lines = File.ReadAllLines(RouteFilePath());
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split('\t');
            int from = int.Parse(cells[0]);
            int to = int.Parse(cells[1]);

            g.gl.RouteDistance[from, to] = float.Parse(cells[2], CultureInfo.InvariantCulture);
            g.gl.RouteDistance[to, from] = g.gl.RouteDistance[from, to];

            g.gl.RoutePoints[from, to].Clear();
            for (int k = 3; k + 1 < cells.Length; k += 2)
                g.gl.RoutePoints[from, to].Add(new Vector2(float.Parse(cells[k], CultureInfo.InvariantCulture), float.Parse(cells[k + 1], CultureInfo.InvariantCulture)));
        }
        return int.Parse(lines[0]);
    }

    public static void SaveRouteInfo(int version)
    {
        List<string> lines = new List<string>();
        lines.Add(version.ToString());

        for (int i = 0; i < Global.PortNum - 1; i++)
        {
            for (int j = i + 1; j < Global.PortNum; j++)
            {
                if (g.gl.RoutePoints[i, j].Count == 0 && g.gl.RouteDistance[i, j] == 0)
                    continue;

                string line = string.Format("{0}\t{1}\t{2}", i, j, g.gl.RouteDistance[i, j].ToString(CultureInfo.InvariantCulture));
                foreach (Vector2 point in g.gl.RoutePoints[i, j])
                    line += "\t" + point.x.ToString(CultureInfo.InvariantCulture) + "\t" + point.y.ToString(CultureInfo.InvariantCulture);
                lines.Add(line);
            }
        }

        Directory.CreateDirectory(Global.GetLocalFilePath());
        File.WriteAllLines(RouteFilePath(), lines.ToArray());
    }
}
