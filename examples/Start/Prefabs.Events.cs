// The clips whose events the game's code waits for, as the prefab files hold them: a character's boost
// clip (the bison's fear: its event sends the enemies fleeing) and the multiplayer end panel with its
// "play" clip (the stands come in, the winner's fireworks), and the part of an animator controller that
// a bool starts.
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The transitions of an animator controller that a bool starts, which the stand-in's Animator leaves
    /// out (it plays a clip for a trigger or Play): when the bool of one of these states' names turns on,
    /// the Animator plays that state.
    /// </summary>
    public class BoolStates : MonoBehaviour
    {
        public string[] states = new string[0];
        bool[] on;

        void Update()
        {
            Animator anim = GetComponent<Animator>();
            if (on == null) on = new bool[states.Length];
            for (int i = 0; i < states.Length; i++)
            {
                bool now = anim.GetBool(states[i]);
                if (now && !on[i]) anim.Play(states[i]);
                on[i] = now;
            }
        }
    }

    public static partial class Prefabs
    {
        static AnimationClip Clip(string name, float length, string eventName, float at)
        {
            return new AnimationClip { name = name, length = length, events = new[] { new AnimationEvent { functionName = eventName, time = at } } };
        }

        // The multiplayer battle's end panel: the darkening (child 0), the header, each side's name, score
        // (its fill, and its picture on a slider), level with its plus sign and bonus, the medals (icon, count,
        // change), the close button (child 0 shown after a loss, child 1 after a win; each sends button_close),
        // the two stands (the model goes in as child 3, where the first child stands), the winner's
        // fireworks, and the Animator whose "play" clip (the bool that show sets) brings the stands in.
        static GameObject MultiPlayerEndPanel()
        {
            RectTransform t = Ui("MultiPlayerEndPanel", null, typeof(Canvas), typeof(AnimatedMenuElement));
            t.GetComponent<AnimatedMenuElement>().canvas = t;
            Ui("Darken", t, typeof(Image));
            MultiPlayerEndPanel p = t.gameObject.AddComponent<MultiPlayerEndPanel>();
            p.myPanel = Gval.MENUPANEL.MultiPlayerEndPanel;
            p.headerText = Text("Header", t);
            p.playerNameText = Ui("PlayerName", t, typeof(Text)).GetComponent<Text>();
            p.enemyNameText = Ui("EnemyName", t, typeof(Text)).GetComponent<Text>();
            p.playerScoreText = Text("PlayerScore", t);
            p.enemyScoreText = Text("EnemyScore", t);
            p.playerScoreSlider = Ui("PlayerScoreFill", t, typeof(RawImage)).GetComponent<RawImage>();
            p.enemyScoreSlider = Ui("EnemyScoreFill", t, typeof(RawImage)).GetComponent<RawImage>();
            p.playerImage = Ui("Image", Ui("Fill", Ui("PlayerSlider", t, typeof(Slider))), typeof(Image)).GetComponent<Image>();
            p.enemyImage = Ui("Image", Ui("Fill", Ui("EnemySlider", t, typeof(Slider))), typeof(Image)).GetComponent<Image>();
            p.playerPlusSign = Ui("PlayerPlus", t);
            p.opponentPlusSign = Ui("OpponentPlus", t);
            p.playerLevelText = Text("PlayerLevel", p.playerPlusSign);
            p.opponentLevelText = Text("OpponentLevel", p.opponentPlusSign);
            p.playerBonusText = Text("PlayerBonus", t);
            p.opponentBonusText = Text("OpponentBonus", t);
            p.medalsIcon = Ui("Medals", t, typeof(Image));
            p.pokalsCurrent = Text("Count", p.medalsIcon);
            p.pokalsGainedText = Text("Change", p.medalsIcon);
            p.pokalsText = Text("Text", p.medalsIcon);
            p.buttonClose = Ui("Close", t);
            Clickable("Lost", p.buttonClose, Loc.ID.button_close);
            Clickable("Won", p.buttonClose, Loc.ID.button_close);
            p.enemyStand = Obj("enemyStand", t).transform;
            p.playerStand = Obj("playerStand", t).transform;
            foreach (Transform stand in new[] { p.enemyStand, p.playerStand })
                foreach (string part in new[] { "Spot", "Stand", "Shadow" }) Obj(part, stand);
            p.fireWorks = Obj("Fireworks", null, typeof(ParticleSystem)).transform;
            t.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(
                new[] { Clip("play", 1.5f, "ShowCharacterAnimatorEventCall", 1f) }, null,
                new[] { new AnimatorControllerParameter { name = "play", type = AnimatorControllerParameterType.Bool } });
            t.gameObject.AddComponent<BoolStates>().states = new[] { "play" };
            return t.gameObject;
        }

        // The clips of a character's boost whose events do its work: the bison's fear (the bool "boost",
        // held for the boost's duration) roars once, sending the enemies fleeing (Boost.fearEvent).
        static AnimationClip[] BoostClips(GameObject character)
        {
            if (character.name != "Character_Bison") return null;
            character.AddComponent<BoolStates>().states = new[] { "boost" };
            return new[] { Clip("boost", 1f, "fearEvent", 0.3f) };
        }
    }
}
