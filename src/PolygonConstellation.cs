/*
 * Marks the corners of the object's PolygonCollider2D with point sprites and has a child
 * PolygonEdgeHighlight draw the edges between them, once in Awake.
 */
using UnityEngine;

public class PolygonConstellation : MonoBehaviour
{
	public SpriteRenderer		PrefabPolygonConstellationPoint;
	public Sprite				pointImage;

	SpriteRenderer[]			arrPoints;
	
	void Awake()
	{
		generate();
	}
	
	public void generate(int maxPoints = -1)
	{
		PolygonCollider2D		poly = GetComponent<PolygonCollider2D>();
		Vector2[]				arrPoints;
		
		arrPoints = poly.points;

		// A negative maxPoints means every corner, and larger values are clamped to the corner
		// count.
		if(maxPoints < 0)
		{
			maxPoints = arrPoints.Length;
		}
		else if(maxPoints > arrPoints.Length)
			maxPoints = arrPoints.Length;

		PolygonEdgeHighlight	edgeHighlight;
		
		edgeHighlight = GetComponentInChildren<PolygonEdgeHighlight>();
		// Showing only some corners draws one line fewer, leaving the outline open; for example, 3
		// of 5 corners gives 2 lines.
		edgeHighlight.maxLines = (maxPoints < arrPoints.Length)?Mathf.Max(maxPoints-1, 0):maxPoints;
		edgeHighlight.generate();
		edgeHighlight.GetComponent<MeshRenderer>().material.renderQueue = 1;
		
		Transform				myTransform = transform;
		
		this.arrPoints = new SpriteRenderer[maxPoints];

		for(int i=0; i<maxPoints; i++)
		{
			SpriteRenderer	obj = Instantiate(PrefabPolygonConstellationPoint);

			obj.transform.SetParent(myTransform, false);
			obj.sprite = pointImage;
			obj.material.renderQueue = 2;
			obj.transform.localPosition = arrPoints[i];
			
			this.arrPoints[i] = obj;
		}
	}
	
	void Start()
	{
	}

	void Update()
	{
	}
}
