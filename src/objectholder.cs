using UnityEngine;

public class objectholder : MonoBehaviour
{
	public Transform[] childs;
}
