/*
 * Awake fills static lookup tables that any code can read. Ragdoll prefabs and character info
 * assets are keyed by GLOBALTYPE by matching asset names to enum member names. It also stores a
 * text transform found by name and the AudioSources on objects tagged "AudioObject". Each table is
 * cleared first, so a repeated Awake refills the tables instead of appending to them. Because the
 * fields are static, they outlive this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class GGval : MonoBehaviour {

	public static Dictionary<Gval.GLOBALTYPE, Transform> ragdollsDict = new Dictionary<Gval.GLOBALTYPE, Transform>();
	public static Dictionary<Gval.GLOBALTYPE, CharacterInfoAsset> characterInfos = new Dictionary<Gval.GLOBALTYPE, CharacterInfoAsset>();
	public static Transform yellText;
	public static List<AudioSource> audioObjects = new List<AudioSource>();
	
	public enum EeffectsClips
	{
		default_none,
		
		Bush_crash_1,
		Bush_crash_2,
		fence_crash_1,
		Kapow,
		kapow2,
		rock_crash_1,
		sign_crash_1,
		sign_crash_2,
		Ukko_Bump_1,
		Ukko_Bump_2,
		watersplash2,
		Bullet_hit_1,
		Bullet_hit_2,
		Bullet_hit_3,
		Hit_helmet,
		pupu_hop3,
		seal_4,
		watersplash4,
		Arrow_hit_1,
		car_bump_4,
		Car_bump_1,
		tent_crash_3_edited,
		Pingu_3,
		tank_bump_2,
		shovel_throw_1,
		granade_exp,
		tent_crash_2_up,
		train_whistle_1,
		train_3,
		Coin_5,
		Collision_5b,
		cow_poo_2,
		Cow_poo_slip_1,
		General_hit_5b,
		Crows,
		Coin_5d,
		General_hit_9,
		General_hit_9b,
		sling_shot_2,
		bear_roar,
		pupu_hop1,
		Gun_1,
		Gun_2,
		Gun_3,
		arrow_shot,
		golf_club_throw_1,
		Squirrel_Bat_Hit_3,
		tank_movement_1,
		Boost_charge,
		Goat_1,
		SloMo_HEartBeat_1,
		Hog_3,
		seal_1,
		Cow_1,
		Spin_boost_2a,
		Chainsaw_01
	}


	void Awake()
	{
		// Requires an object with this exact name to be active in the scene when Awake runs.
		yellText = GameObject.Find("se_yeargh").transform;

		// Populate Ragdolls dictionary on startUp:
		Transform[] ragdolls = Resources.LoadAll<Transform>("Prefabs/Ragdolls");
		int len = ragdolls.Length;
		Gval.GLOBALTYPE[] gTypes = (Gval.GLOBALTYPE[])System.Enum.GetValues(typeof(Gval.GLOBALTYPE));

		ragdollsDict.Clear();

		for( int i = 0; i < len; i++ )
		{
			for( int j = 0, len2 = gTypes.Length; j < len2; j++ )
			{
				// A ragdoll prefab matches an enum member when it is named after that member plus
				// the "_ragdoll" suffix. Prefabs with no matching member are skipped. Two prefabs
				// matching the same member would make Add throw.
				if( gTypes[j].ToString() + "_ragdoll" == ragdolls[i].name )
					ragdollsDict.Add( gTypes[j], ragdolls[i] );
			}
		}

		CharacterInfoAsset[] cinfos = Resources.LoadAll<CharacterInfoAsset>("XFiles");
		len = cinfos.Length;
		gTypes = (Gval.GLOBALTYPE[])System.Enum.GetValues(typeof(Gval.GLOBALTYPE));

		characterInfos.Clear();

		for( int i = 0; i < len; i++ )
		{
			for( int j = 0, len2 = gTypes.Length; j < len2; j++ )
			{
				// Character info assets must carry the bare enum member name with no suffix.
				// Duplicates make Add throw, just as for the ragdolls.
				if( gTypes[j].ToString() == cinfos[i].name )
					characterInfos.Add( gTypes[j], cinfos[i] );
			}
		}

		audioObjects.Clear();
		GameObject[] audioObl = GameObject.FindGameObjectsWithTag( "AudioObject" );
		for( int i = 0; i < audioObl.Length; i++ )
			audioObjects.Add( audioObl[i].GetComponent<AudioSource>() );
	}
	
}
