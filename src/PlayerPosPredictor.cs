/*
 * Keeps a ring buffer of up to 100 x–z movement samples and extrapolates a player's path from
 * them. addSnapshot stores each step's length and signed turn. calcAvg blends the recent samples
 * within a time window into one averaged step and turn. calcPosAvg applies these repeatedly from
 * the current heading.
 */
using UnityEngine;

public class PlayerPosPredictor
{
	public struct Snapshot
	{
		public Vector2	pos;
		public float	dist;
		public float	angle;
		public float	time;

		public Snapshot(Vector2 pos, float dist, float angle, float time)
		{
			this.pos = pos;
			this.dist = dist;
			this.angle = angle;
			this.time = time;
		}
	}

	public struct Avg
	{
		public float	velX;
		public float	velY;
		public float	angle;
		public float	time;
		
		public Avg(float velX, float velY, float angle, float time)
		{
			this.velX = velX;
			this.velY = velY;
			this.angle = angle;
			this.time = time;
		}
	}

	const int		maxSnaps = 100;

	public Snapshot[]		listSnapshots;
	public int				numSnaps = 0;
	int						snapIndex = 0;
	Vector2					currPos;
	Vector2					lastPos;
	Vector2					lastlastPos;

	public PlayerPosPredictor()
	{
		listSnapshots = new Snapshot[maxSnaps];
	}

	public static bool isCw(Vector2 p1, Vector2 p2, Vector2 p3)
	{
    	Vector2 ab = p2 - p1;
    	Vector2 ac = p3 - p1;
    	return ab.x * ac.y - ab.y * ac.x < 0;
	}

	public void reset()
	{
		numSnaps = 0;
		snapIndex = 0;
	}

	public void addSnapshot(Vector3 pos, float time)
	{
		currPos.x = pos.x;
		currPos.y = pos.z;

		// A turn needs three points, so the first two samples only seed lastPos and lastlastPos;
		// their zero time gives them no weight in calcAvg.
		if(numSnaps < 2)
		{
			listSnapshots[snapIndex].pos = currPos;
			listSnapshots[snapIndex].angle = 0;
			listSnapshots[snapIndex].dist = 0;
			listSnapshots[snapIndex].time = 0;
			
			numSnaps++;
			snapIndex++;
			lastlastPos = lastPos;
			lastPos = currPos;
			return;
		}

		float				dist = Mathf.Sqrt((pos.x - lastPos.x) * (pos.x - lastPos.x) + (currPos.y - lastPos.y) * (currPos.y - lastPos.y)); // only x and z planes matter here
		// The angle is 180 minus the angleBetweenPoints value, negated for a clockwise turn, so
		// its sign records the turn direction.
		float				angle = 180 - Math2D.angleBetweenPoints(lastPos, lastlastPos, currPos);

		// fix the angle direction if clockwise or counter
		if(isCw(lastlastPos, lastPos, currPos))
			angle = -angle;

		if(float.IsNaN(angle))
			angle = 0;

		listSnapshots[snapIndex].pos = currPos;
		listSnapshots[snapIndex].angle = angle;
		listSnapshots[snapIndex].dist = dist;
		listSnapshots[snapIndex].time = time;

		numSnaps++;
		
		snapIndex++;
		if(snapIndex >= maxSnaps)
			snapIndex = 0;

		if(numSnaps > maxSnaps)
			numSnaps = maxSnaps;

		lastlastPos = lastPos;
		lastPos = currPos;
	}

	public Avg calcAvg(float maxTime)
	{
		float					time = 0;
		float					angle = 0;
		float					dist = 0;
		Snapshot				ps;
		int						c = 0;
		int						i = snapIndex > 0 ? snapIndex - 1 : numSnaps - 1;

		// Walks back from the newest sample, summing sample times until maxTime is reached or all samples
		// are used; c counts the samples in the window.
		for(time = 0; time < maxTime && c < numSnaps; )
		{
			time += listSnapshots[i].time;
			i--;
			c++;

			if(i < 0)
				i = numSnaps-1;
		}

		i = snapIndex > 0 ? snapIndex - 1 : numSnaps - 1;

		float				timePercent;

		for(int j=0; j<c; j++)
		{
			ps = listSnapshots[i];
			i--;
			if(i < 0)
				i = numSnaps-1;

			// Each sample is weighted by its share of the window time, so longer samples count
			// more.
			timePercent = ps.time / time;

			angle += ps.angle * timePercent;
			dist += ps.dist * timePercent;
		}

		return new Avg(Mathf.Cos(angle * Mathf.Deg2Rad) * dist, Mathf.Sin(angle * Mathf.Deg2Rad) * dist, angle, time / c);
	}
	
	public Vector3 calcPosAvg(Vector3 currPos, Vector3 currVel, float time, Avg avg)
	{
		Vector3	pos = currPos;
		float	angle = Mathf.Atan2(currVel.z, currVel.x) * Mathf.Rad2Deg;
		
		if(angle < 0)
			angle += 360;

		// A near-zero step time would stop the loop below from advancing, so the position is
		// returned unchanged.
		if(avg.time <= 0.001f)
			return pos;

		float				per = 0;
		float				x;
		float				y;

		// Each pass turns the heading by the average turn, then adds the averaged step rotated to
		// that heading.
		while(per < time)
		{
			angle += avg.angle;
			if(angle > 360)
				angle -= 360;
			else if(angle < 0)
				angle += 360;

			x = avg.velX;
			y = avg.velY;

			Math2D.rotatef(ref x, ref y, angle * Mathf.Deg2Rad);

			pos.x += x;
			pos.z += y;

			per += avg.time;
		}
		
		return pos;
	}
}
