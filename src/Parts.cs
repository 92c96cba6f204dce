using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalogue of piece shapes (a prefab in Resources). When the prefab holds none, the shapes are read from the
/// "parts" text asset: each piece has its cells "x,y x,y ...", its allowed rotations as 0/1 digits and a colour; each
/// flat piece names a piece and the rotations in which its top is flat.
/// </summary>
public class Parts : PrefabSetup<Parts>
{
    [Serializable]
    public class PieceData
    {
        public int id;
        public string cells;
        public string rotations = "1111";
        public string color = "#FFFFFF";
    }

    [Serializable]
    public class FlatData
    {
        public int id;
        public string rotations;
    }

    [Serializable]
    public class CatalogueData
    {
        public PieceData[] parts;
        public FlatData[] flat;
    }

    public PartDictionary parts = new PartDictionary();
    public FlatPart[] flatParts = new FlatPart[0];
    public string source = "parts";

    void load()
    {
        if (parts.Count > 0)
            return;
        TextAsset text = Resources.Load<TextAsset>(source);
        CatalogueData data = JsonUtility.FromJson<CatalogueData>(text.text);
        foreach (PieceData piece in data.parts)
        {
            Part part = new Part();
            part.id = piece.id;
            string[] cells = piece.cells.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            part.defaultVectors = new Vector2[cells.Length];
            for (int i = 0; i < cells.Length; i++)
            {
                string[] xy = cells[i].Split(',');
                part.defaultVectors[i] = new Vector2(int.Parse(xy[0]), int.Parse(xy[1]));
            }
            int rgb = Convert.ToInt32(piece.color.Substring(1), 16);
            Color color = new Color((rgb >> 16) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f);
            part.meshes = new Mesh[4];
            for (int r = 0; r < 4; r++)
            {
                part.allowedRotations[r] = piece.rotations[r] == '1';
                part.meshes[r] = new Mesh();
                part.meshes[r].colors = new Color[] { color };
            }
            parts.Add(part.id, part);
        }
        flatParts = new FlatPart[data.flat.Length];
        for (int i = 0; i < data.flat.Length; i++)
        {
            flatParts[i].id = data.flat[i].id;
            flatParts[i].rotation = new Rotation[data.flat[i].rotations.Length];
            for (int r = 0; r < flatParts[i].rotation.Length; r++)
                flatParts[i].rotation[r] = (Rotation)(data.flat[i].rotations[r] - '0');
        }
    }

    public Part getPart(int id)
    {
        load();
        return parts[id];
    }

    /// <summary>
    /// Flat pieces by index, wrapping round the list.
    /// </summary>
    public FlatPart getFlatPart(int index)
    {
        load();
        return flatParts[index % flatParts.Length];
    }

    public List<int> ids
    {
        get
        {
            load();
            return new List<int>(parts.Keys);
        }
    }
}
