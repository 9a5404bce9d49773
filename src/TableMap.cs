using UnityEngine;
using System.Collections.Generic;

public class TableMap : MonoBehaviour
{
	[System.NonSerialized]
	public Transform myTransform;
	public Camera myCam;
	public Transform cameraBoundsParent;
	public Transform autowanderBoundsParent;
	[System.NonSerialized]
	Transform myCamTransform;

	//The higher the smoothTime value, the slower the catch up is
	public float smoothTime;

	public Transform[] themeLevelAreas;
	public WorldMapRouteController[] themeRouteControllers;

	public Transform chestSpawnAreas;
	public Transform ChestPrefab;

	public Transform worldMapWater;
	public Transform comingSoonTheater;

	public Transform firstPlayPosObj;

	public Transform huntersBase;
	public Transform huntersVaultPosition;


	Material worldMapWaterMat;

	float waterWaveOffset;
	Vector2 waterTexOffset;
	float waterShining1;

	float positionX;

	public float smoothTimeAutoCenter = 0.5f;
	float defaultsmoothTimeAutoCenter;

	public float minOrthoSize = 5;
	public float maxOrhoSize = 25;

	[System.NonSerialized]
	public Vector3[] worldPosMarkers = new Vector3[8]; //A, B, E, D for ground and a, b, e, d for sky

	//Below is a list of all rangedPositions in local space with respect to the myTransform
	[System.NonSerialized]
	rangedPosition[] autoWanderLimits;

	[System.NonSerialized]
	public Vector3 targetPos;
	[System.NonSerialized]
	public float timeElapsed;
	[System.NonSerialized]
	public Vector3 currentVel;
	[System.NonSerialized]
	public bool autoWander;
	bool flickActive;

	[System.NonSerialized]
	public bool lookAtActive;
	public bool lookAtActiveProperty { get { return(lookAtActive); } 
		set { if(value != lookAtActive) {
					if(!value)
                        smoothTimeAutoCenter = defaultsmoothTimeAutoCenter;
					 lookAtActive = value;
                   }
			}
	}

	List<ChestSpawnInfo> listSpawnedChests;

	public const float dampen = 2;
	public const float maxMoveVel = 25;

	[System.NonSerialized]
	public CameraGroundLevelBounds camBounds;
	//a | b
	//--P--
	//d | e

	//Set in world space coordinates
	struct ChestSpawnInfo
	{
		public Transform instance;
		public float timeSpawned;
		public int indexSpawnSpot;
	};

	void Awake()
	{
		myCamTransform = myCam.transform;
		positionX = myCamTransform.position.x;
		myTransform = transform;
		targetPos = myCamTransform.position;

		flickActive = false;

		listSpawnedChests = new List<ChestSpawnInfo>(2);

		//align cameraBounds
		for (int i = 0; i < 8; i++)
		{
			worldPosMarkers[i] = cameraBoundsParent.GetChild(i).position;
		}

		//align autowanderbounds
		int c = autowanderBoundsParent.childCount;
		autoWanderLimits = new rangedPosition[c];
		for (int i = 0; i < c; i++)
		{
			rangedPosition rgc= autowanderBoundsParent.GetChild(i).GetComponent<rangedPosition>();
			autoWanderLimits[i] = rgc;
		}

		camBounds = new CameraGroundLevelBounds();

		defaultsmoothTimeAutoCenter = smoothTimeAutoCenter;
	}

	//Probably not the most robust way of doing things but anyway
	void Start()
	{
        enableAutowander();
	}

	public void updateAll()
	{

		if(themeRouteControllers != null)
			for(int i = 0, j = themeRouteControllers.Length; i < j; i++)
			{
				themeRouteControllers[i].reset();

			}

		updateThemeLevelColors(0);
		updateThemeLevelColors(1);
		updateThemeLevelColors(2);
		updateThemeLevelColors(3);
		spawnChest();
	}

	public void updateHuntersBaseModel()
	{
		if(huntersBase != null)
		{
			Hunters_base hb = huntersBase.GetComponent<Hunters_base>();
			hb.statusUpdated = false;
			hb.baseCurrentModelState();
		}
	}

	public void updateThemeLevelColors(int themeIndex)
	{
		Transform parent = themeLevelAreas[themeIndex];

		if(parent == null)
			return;

		int cnt = parent.childCount;

		for(int i = 0; i < cnt; i++)
		{
			Transform child = parent.GetChild(i);

			if(child.name.StartsWith("level"))
			{
				string numbers = child.name.Substring(5);
				int levelIndex = int.Parse(numbers);

				//calculate route
				if(themeRouteControllers != null && themeRouteControllers.Length > themeIndex)
					themeRouteControllers[themeIndex].loadEnemiesForLevel(levelIndex - 1);
			}
		}
	}

	void setChildrenRendererEnabled(Transform parent, bool enabled)
	{
		for(int i = 0, j = parent.childCount; i < j; i++)
		{
			parent.GetChild(i).GetComponent<MeshRenderer>().enabled = enabled;
		}
	}

	public void enableAutowander()
	{
		float randomDirection = Random.Range(0f, 360f);
		float speed = 1;
		autoWander = true;
		lookAtActiveProperty = false;

		//Calculate currentVel pixels per second
		currentVel = new Vector3(Mathf.Cos(randomDirection * Mathf.Deg2Rad) * speed, 0, Mathf.Sin(randomDirection * Mathf.Deg2Rad) * speed);
	}

	public void setNewPos(Vector3 pos, bool flicked)
	{
		autoWander = false;
		lookAtActiveProperty = false;
		if(flicked)
		{
			currentVel = pos;
			currentVel = new Vector3(0, currentVel.y, currentVel.z);
			flickActive = true;
		}
		else
		{
			targetPos = pos;
			targetPos = new Vector3(positionX, targetPos.y, targetPos.z);
			flickActive = false;
		}

		timeElapsed = 0;
    }

	public void zoomCamera(float value)
	{
		autoWander = false;
		lookAtActiveProperty = false;
		if(myCam.orthographic)
		{
			float target = myCam.orthographicSize + value;
			if(target < minOrthoSize)
				target = minOrthoSize;
			if(target > maxOrhoSize)
				target = maxOrhoSize;

			myCam.orthographicSize = target;
		}
		else
		{
			targetPos.y += value;
		}

		timeElapsed = 0;
	}

	public void cameraCinematicEvent()
	{
	}

	//Call this from other scripts to focus here
	public void lookAtMap(Vector3 worldPos, float smoothTimeAutoCenter)
	{
		this.smoothTimeAutoCenter = smoothTimeAutoCenter;
		lookAtMap(worldPos);
	}

	public void lookAtMap(Vector3 worldPos)
	{
		autoWander = false;
		timeElapsed = 0;

		flickActive = false;

		worldPos.y = cameraBoundsParent.GetChild(0).position.y;

		float width, widthNear, height;
		Vector3 viewport;
		if(myCam.orthographic)
		{
			viewport = GloFu.cameraViewportSizeAtGroundLevelOrtho(myCam.transform.position, worldPos.y, myCam.orthographicSize, myCam.aspect, myCam.transform.rotation.eulerAngles.x, out height, out width);
			widthNear = width;
        }
		else
		{
			viewport = GloFu.cameraViewportSizeAtGroundLevel(myCam.transform.position, worldPos.y, myCam.fieldOfView, myCam.aspect, myCam.transform.rotation.eulerAngles.x, out height, out width, out widthNear);
		}

		//Get delta viewport
		Vector3 deltaViewport = worldPos - viewport;

		targetPos = myCamTransform.position + deltaViewport;

		targetPos = new Vector3(positionX, targetPos.y, targetPos.z);

		lookAtActiveProperty = true;
    }

	void Update()
	{
		float delta = Time.unscaledDeltaTime; //Use unscaled to make animations work when time scale is changed
		if(delta>0.25f) {
			//Discard Frame
			delta = 0.016f;
		}
		timeElapsed += delta;

		//if idle exceeds 16 seconds reset to autowander mode
		if(timeElapsed > 16 && !autoWander)
		{
			//Reset to starting view
			int waitListCounter = 0;
			if(foxGuide.instance.waitEventList != null)
				waitListCounter = foxGuide.instance.waitEventList.events.Count;

			if(waitListCounter == 0 && !foxGuide.instance.cartoonNotWatched)
				enableAutowander();
			else
				timeElapsed = 0;
		}

		float positionY = cameraBoundsParent.GetChild(0).position.y;

		Vector3 e = myCamTransform.position;
		if(!flickActive)
		{
			if(autoWander)
			{
			}
			else if(lookAtActive)
			{
				currentVel = currentVel * 1.01f;//Needed for this smoothing to work well?
				e = Vector3.SmoothDamp(e, targetPos, ref currentVel, smoothTimeAutoCenter, Mathf.Infinity, delta);
				if(Vector3.Distance(e, targetPos) < 0.1f)
				{
					lookAtActiveProperty = false;
				}
			}
			else
			{
				//Using smoothdamp, which is the built in way of unity to lock to a moving object
				e = Vector3.SmoothDamp(e, targetPos, ref currentVel, smoothTime, Mathf.Infinity, delta);
			}

			myCamTransform.position = e;
			camBounds.update(myCam, myCamTransform, positionY);//Recalculate camera bounds
		}
		else//Extreme flick!
		{
			currentVel.z -= currentVel.z * dampen * delta;
			currentVel.y -= currentVel.y * dampen * delta;

			e.z += currentVel.z * delta;
			e.y += currentVel.y * delta;

			targetPos = e;
			targetPos = new Vector3(positionX, e.y, e.z);

			myCamTransform.position = e;

			camBounds.update(myCam, myCamTransform, positionY);


			if(currentVel.magnitude < 0.1f)
			{
				flickActive = false;
				currentVel = Vector3.zero;
			}
		}

		if(checkCameraBounds(worldPosMarkers, camBounds, ref targetPos, ref e, ref currentVel, autoWander)>0)
			myCamTransform.position = e;
	}

    public void spawnChest()
    {
		if(!Settings.instance.features.worldmap_chest)
			return;

        //Spawning chest now
        int cAreas = chestSpawnAreas.childCount;
        int spawnAreaIndex = UnityEngine.Random.Range(0, cAreas);

        Vector3 chestSpawnPos = chestSpawnAreas.GetChild(spawnAreaIndex).position;
        Quaternion rot = Quaternion.Euler(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(-15f, 15f));
        Transform newChest = Instantiate(ChestPrefab, chestSpawnPos, rot);

        ChestSpawnInfo csi = new ChestSpawnInfo();
        csi.instance = newChest;
        csi.timeSpawned = Time.time;
        csi.indexSpawnSpot = spawnAreaIndex;

        listSpawnedChests.Add(csi);

        //Don't forget the events
        MouseDownMethodCall mouseDown = newChest.GetComponent<MouseDownMethodCall>();
        mouseDown.target = ResLoad.instance.gameObject;
    }

	public void chestClicked(Transform instance)
	{
		int c = listSpawnedChests.Count;

		//Find chest
		for(int i = 0; i < c; i++)
		{
			if(listSpawnedChests[i].instance.GetInstanceID() == instance.GetInstanceID())
			{
				listSpawnedChests.RemoveAt(i);
				break;
			}
		}

        Destroy(instance.gameObject);
	}

	//Gives the unexpected pan back with depth information..
	void checkCameraRotation(bool instant)
	{
		if(!Settings.instance.features.mapCameraXRotation)
			return;

		//Lets guess that's going to be more intuitive..
		float distMaxZ = worldPosMarkers[5].y;
		float distMinZ = worldPosMarkers[4].y;
		float totalDistZ = distMaxZ - distMinZ;

		float curDistZ = myCamTransform.position.y - distMinZ;

		float progress = curDistZ / totalDistZ;

		//progress 0 = 65 degrees camera, 1 = 90 camera (ground) roughly
		float d = Mathf.Lerp(60f, 90f, progress);

		Quaternion targetRot = Quaternion.Euler(d, 0, 0);
		//Fast during the sky
		Quaternion currenRot = myCamTransform.rotation;
		if(instant)
			currenRot = targetRot;
		else
			currenRot = Quaternion.RotateTowards(currenRot, targetRot, 50 * Time.deltaTime);

		myCamTransform.rotation = currenRot;
	}

	public static int checkCameraBounds(Vector3[] boundsMarkers, CameraGroundLevelBounds cglb, ref Vector3 desiredPos, ref Vector3 currPos, ref Vector3 currVel, bool bouncyEdges)
	{
		int retVal = 0;


		//Calculate Slope of lines
		float d_Z = boundsMarkers[0].z - boundsMarkers[6].z;//The same as markers 1 and 7
		float e_Z = boundsMarkers[1].z - boundsMarkers[7].z;

		float d_X = boundsMarkers[0].x - boundsMarkers[6].x;//The same as markers 1 and 7
		float e_X = boundsMarkers[1].x - boundsMarkers[7].x;

		float m_dLine = d_X / d_Z;
		float m_eLine = e_X / e_Z;


		float bottomLeft = boundsMarkers[6].x - (m_dLine*((cglb.center.z) + cglb.height * 0.5f));
		float bottomRight = boundsMarkers[7].x + (m_eLine*((cglb.center.z) + cglb.height * 0.5f));
		//Visualize
		float behindDelta = boundsMarkers[4].y - currPos.y;
		float frontDelta = boundsMarkers[5].y - currPos.y;

		float leftDelta = bottomLeft - (cglb.center.x - cglb.widthFar*0.5f);
		float rightDelta = (bottomRight) - (cglb.center.x + cglb.widthFar*0.5f);

		float nearDelta = boundsMarkers[2].z - (cglb.center.z - cglb.height*0.5f);
		float farDelta = boundsMarkers[3].z - (cglb.center.z + cglb.height*0.5f);
		//Backwards up - out of bounds!
		if(behindDelta > 0)
		{
			//Unindent
			currPos.y = currPos.y + behindDelta + 0.01f;
			desiredPos.y = currPos.y;
			currVel.y = 0;
			retVal++;
		}
		//Front down - out of bounds!
		else if(frontDelta < 0)
		{
			//Unindent
			currPos.y = currPos.y + frontDelta - 0.01f;
			desiredPos.y = currPos.y;
			currVel.y = 0;
			retVal++;
		}

		if(leftDelta > 0)
		{
			//Unindent
			currPos.x = currPos.x + leftDelta + 0.01f;
			desiredPos.x = currPos.x;
			if(bouncyEdges)
				currVel.x = -currVel.x;
			else
				currVel.x = 0;

			retVal++;
		}
		else if(rightDelta < 0)
		{
			//Unindent
			currPos.x = currPos.x + rightDelta;
			desiredPos.x = currPos.x;
			if(bouncyEdges)
				currVel.x = -currVel.x;
			else
				currVel.x = 0;

			retVal++;
		}

		if(nearDelta > 0)
		{
			//Unindent
			currPos.z = currPos.z + nearDelta + 0.01f;
			desiredPos.z = currPos.z;
			if(bouncyEdges)
				currVel.z = -currVel.z;
			else
				currVel.z = 0;
			retVal++;
		}
		else if(farDelta < 0)
		{
			//Unindent
			currPos.z = currPos.z + farDelta - 0.01f;
			desiredPos.z = currPos.z;
			if(bouncyEdges)
				currVel.z = -currVel.z;
			else
				currVel.z = 0;
			retVal++;
		}

		return retVal;
	}

	public Vector3 getLevelButtonPos(int themeIndex, int levelIndex)
	{
		if(themeIndex >= themeRouteControllers.Length)
		{
			return myTransform.position;
		}
		if(levelIndex >= themeRouteControllers[themeIndex].levels.Length)
		{
			return myTransform.position;
		}
		return themeRouteControllers[themeIndex].levels[levelIndex].position;
	}

	public void lookAtLastLevel()
	{
		string themeLast = Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastThemeID);
		string levelLast = Settings.getSettingUser(DatabaseEscape.KeyValueUser.lastLevelID);

		int themeID = 0;
		if(!int.TryParse(themeLast, out themeID))
		{
			themeID = 0;
        }

		int levelID = 0;
		if(!int.TryParse(levelLast, out levelID))
		{
			levelID = 0;
        }

		if(themeID == 0 || levelID == 0)
		{
			themeID = 1;
			levelID = 1;
        }

		//Get level pos
		Vector3 levelPos = getLevelButtonPos(themeID-1, levelID-1);
		lookAtMap(levelPos + new Vector3(0, 0, 4));

	}

	void checkAutoWanderLimits()
	{
		Vector3 cameraCenter = camBounds.center;

		//First we try to find if the camera is inside or is closest to which rangedPosition in the list
		float minDist = Mathf.Infinity;
		rangedPosition closestDist = null;
		for(int i = autoWanderLimits.Length, j = 0; j < i; j++)
		{
			rangedPosition rp = autoWanderLimits[j];
			if(rp == null)
				continue;

			//if it's within limits,exit
			if(rp.isPositionInsideMaxRange(cameraCenter))
			{
				return;
			}
			else//Otherwise record closest point
			{
				//Calculate distance between rp and the point
				float xDist = rp.myCachedPos.x - cameraCenter.x;
				float zDist = rp.myCachedPos.z - cameraCenter.z;

				float dist = Mathf.Sqrt(xDist*xDist + zDist*zDist);

				if(dist < minDist)
				{
					minDist = dist;
					closestDist = rp;
				}
			}
		}

		//If we reach here, then we went through all rp and none contains the camera center midpoint
		//Since we have the point of axis of reflection (the closest one) and the cameraCenter we use those
		//to find the mirrored vector. we initially position the camera center right at the rangedpos
 
		//To fix the problem we move the camera back to the previous position
		Vector3 currPos = myCamTransform.position;
		currPos -= currentVel * Time.unscaledDeltaTime;

		if(closestDist == null)
		{
			currentVel = -currentVel;
			return;
		}

		//Now we have a new current velocity that will be reflected
		Vector3 reflected = closestDist.getReflection2D(cameraCenter, currentVel);
		currentVel = reflected;
	}

    public class CameraGroundLevelBounds
	{
		public float height;
		public float widthFar;
		public float widthNear;

		//	A | B
		//	--E--
		//	d | C

		public Vector3 center;
		//If one of these do not exist, re-create the related object
		public Camera cam;
		public Transform camTransform;

		public void update(Camera camera, Transform camTr, float groundWorldY)
		{
			cam = camera;
			camTransform = camTr;

			if(cam.orthographic)
			{
				center = GloFu.cameraViewportSizeAtGroundLevelOrtho(camTransform.position, groundWorldY, cam.orthographicSize, cam.aspect, camTransform.rotation.eulerAngles.x, out height, out widthFar);
				widthNear = widthFar;
            }
			else
			{
				center = GloFu.cameraViewportSizeAtGroundLevel(camTransform.position, groundWorldY, cam.fieldOfView, cam.aspect, camTransform.rotation.eulerAngles.x, out height, out widthFar, out widthNear);
			}
		}
	}
}
