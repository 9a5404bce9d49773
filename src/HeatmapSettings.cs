/*
 * Empty component; attaching it gives a GameObject no data or behavior.
 */
using UnityEngine;

public class HeatmapSettings : MonoBehaviour {
}
