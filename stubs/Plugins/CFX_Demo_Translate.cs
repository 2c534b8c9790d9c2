// Stand-in for the Cartoon FX pack's demo mover script. The game only disables it when a looped
// effect stops, so it is a Behaviour of that name that does nothing.
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
}
