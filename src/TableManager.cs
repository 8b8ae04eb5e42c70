/*
 * At scene start, outside the three multiplayer modes, picks a random floor material and table
 * sprite. The public setters take an index that must lie within the matching array.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableManager : MonoBehaviour {
    public Material[] floorMats;
    public MeshRenderer floorRenderer;
    public Sprite[] tableSprites;
    public SpriteRenderer tableRenderer;

    private int selectedMat;
    private int selectedTable;
    void Start()
    {
        if (GameController.GAMEMODE != GAMEMODES.MULTIINTERNET &&
            GameController.GAMEMODE != GAMEMODES.MULTILAN &&
            GameController.GAMEMODE != GAMEMODES.MULTIMANUAL)
        {
            // Random.Range with ints excludes the upper bound, so every index of a non-empty array
            // can be chosen.
            selectedMat = UnityEngine.Random.Range(0, floorMats.Length);
            selectedTable = UnityEngine.Random.Range(0, tableSprites.Length);
            SetFloorMaterial(selectedMat);
            SetTable(selectedTable);
        }
    }

    public void SetFloorMaterial(int no)
    {
        floorRenderer.material = floorMats[no];
    }

    public void SetTable(int no)
    {
        tableRenderer.sprite = tableSprites[no];
    }
}
