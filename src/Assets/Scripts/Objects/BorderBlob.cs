using UnityEngine;

public class BorderBlob : MonoBehaviour
{
    // the blob around a node shows its owner's colour and grows with its population
    public void UpdateValues(Color32 ownerColor, int population)
    {
        GetComponent<SpriteRenderer>().color = ownerColor;
        float size = 1 + population / 10000f;
        transform.localScale = new Vector3(size, size, 1);
    }
}
