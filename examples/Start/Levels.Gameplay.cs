// The boosts, helpers and pickups of the levels: the prefabs that the boost data names and the
// pickups a level scene holds.
using UnityEngine;
using static Start.Build;

namespace Start
{
    public static partial class Levels
    {
        static partial void BuildGameplay(LevelContext c)
        {
        }

        internal static void RegisterGameplayPrefabs()
        {
            // the bear's charge: the ghosts of the dash and the burst of its slam
            Resources.RegisterPrefab("Prefabs/Boosts/ChargeGhost", ChargeGhost);
            Resources.RegisterPrefab("Prefabs/Boosts/SlamBuff", () => Obj("SlamBuff", null, typeof(ParticleSystem)));
            // the bison's fear: the mark on the ground under it
            Resources.RegisterPrefab("Prefabs/Boosts/FearEffect", () => Obj("FearEffect", null, typeof(ParticleSystem)));
            Resources.RegisterPrefab("Prefabs/GeneralPrefabs/GiftIngame", Gift);
        }

        /// <summary>
        /// The HUD's bar of a multiplayer battle (BattleController): the local player's side and the
        /// opponent's, each with its name, score, fill and the icon and text of its latest event. It
        /// removes itself in the other game modes.
        /// </summary>
        public static Transform BattleBar(Transform hud)
        {
            GameObject go = Obj("BattleBar", hud);
            BattleController bar = go.AddComponent<BattleController>();
            bar.localPlayer = BattleSide("Local", go.transform);
            bar.opponentPlayer = BattleSide("Opponent", go.transform);
            return go.transform;
        }

        static BattleBarPlayer BattleSide(string name, Transform bar)
        {
            BattleBarPlayer side = Add<BattleBarPlayer>(name, bar);
            side.playerName = Text("Name", side.transform).transform;
            side.scoreText = Text("Score", side.transform);
            side.scoreFill = Rendered<MeshRenderer>("Fill", side.transform).transform;
            side.eventIcon = Add<SpriteRenderer>("EventIcon", side.transform);
            side.eventText = Text("EventText", side.transform);
            side.deathSprite = Asset<Sprite>("Sprites/Battle/BattleEvent_Death");
            side.punchedSprite = Asset<Sprite>("Sprites/Battle/BattleEvent_Punched");
            side.eventIcon.gameObject.SetActive(false);
            side.eventText.gameObject.SetActive(false);
            return side;
        }

        // A see-through copy of the character that shoots ahead of the charge and fades.
        static GameObject ChargeGhost()
        {
            GameObject go = Obj("ChargeGhost", null, typeof(Rigidbody), typeof(ObjectGlobalInfo));
            go.GetComponent<Rigidbody>().isKinematic = true;
            Rendered<SkinnedMeshRenderer>("Model", go.transform);
            go.AddComponent<ghostEffect>().ghostEffectBaseType = Gval.GLOBALTYPE.Character_Bison;
            return go;
        }

        // A gift dropped in the level: it lands on the ground and gives the player who runs into it
        // the helper of its type (GiftIngame.myGiftType, set by MainController.dropGift).
        static GameObject Gift()
        {
            GameObject go = Obj("GiftIngame", null, typeof(Rigidbody), typeof(BoxCollider));
            go.layer = 14;   // Consumable
            go.GetComponent<BoxCollider>().isTrigger = true;
            Rendered<MeshRenderer>("Model", go.transform);
            Info(go, Gval.GLOBALTYPE.GiftIngame, null);
            go.AddComponent<GiftIngame>();
            return go;
        }
    }
}
