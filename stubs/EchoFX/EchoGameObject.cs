// Stand-in for Echo FX (EchoGameObject): outlining draws nothing here.
using UnityEngine;

public class EchoGameObject : MonoBehaviour
{
    public void Outline(bool outline)
    {
    }
}
