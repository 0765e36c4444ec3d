using UnityEngine;

public class Connection : MonoBehaviour
{
    private Node node1;
    private Node node2;

    public void SetNodes(Node first, Node second)
    {
        node1 = first;
        node2 = second;
    }

    // a line within one faction's land takes its colour, a border line stays grey
    public void RecolorLine()
    {
        Color lineColor = Color.grey;
        if (node1.GetOwnerId() == node2.GetOwnerId())
        {
            lineColor = node1.GetColor();
        }
        GetComponent<LineRenderer>().SetColors(lineColor, lineColor);
    }
}
