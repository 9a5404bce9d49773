/*
 * Effect asset of ResLoad (effAssets): effect prefabs, materials, textures and colours used all over
 * the game.
 */
using UnityEngine;

public class effectsAssets : ScriptableObject
{
    public Transform levelOpenEffect;
    public Transform boomEffect;
    public Transform BigboomEffect;
    public Transform magnetPrefab;
    public Color[] comboColors;
    public Transform bossSweatEffect;
    public Texture fog_dark_texture;
    public Transform ButtonFlash;
    public Transform characterUnlockedEffect;
    public Transform HealthGetEffect_Red;
    public Transform HealthGetEffect_Yellow;
    public Transform reviveAreaEffect;
    public Transform oilSlickGolfcart;
    public Material ghostMaterial;
    public Material ghostMaterialTiger;
    public Transform gameFloatingSprite;
    public Material totem_clone_material;
    public Color[] totem_clone_colors;      // indexed by theme
    public Material totem_spawn_material;
    public Material totem_speedbuff_material;
    public Material totem_damagebuff_material;
}
