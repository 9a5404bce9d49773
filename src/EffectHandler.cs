using System.Collections.Generic;
using UnityEngine;

public class EffectHandler : MonoBehaviour
{
	List<Effect> listActiveEffects = new List<Effect>();

    void Update()
    {
        var index = listActiveEffects.Count - 1;
		for (Effect effect; index >= 0; index--)
        {
			effect = listActiveEffects[index];

			effect.timeLeft -= Time.deltaTime;
			if (effect.timeLeft <= 0)
			{
				listActiveEffects.RemoveAt(index);
				EffectDeactivated(effect);
			}
		}
	}

	/// <summary>
    /// Adds a new Effect to the Handler, or updates Effect.duration if effect is already present.
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="source"></param>
	public void AddEffect(Effect effect, EffectCaster source)
	{
		var len = listActiveEffects.Count;
		for (int index = 0; index < len; index++)
		{
			Effect item = listActiveEffects[index];
			if (item.type == effect.type && item.source == source)
			{
				item.timeLeft = effect.duration;
				return;
			}
		}

		EffectActivated(effect, source);
	}
	
	public Effect getEffect(Effect.EffectType type, out int countSameType)
	{
		Effect effect = null;
		int len = listActiveEffects.Count;
		int count = 0;
		for (int i = 0; i < len; i++)
		{
			Effect e = listActiveEffects[i];
			if (e.type == type)
			{
				count++;
				effect = e;
			}
		}
		countSameType = count;

		return effect;
	}

	/// <summary>
    /// Deactivate all Effects on this GameObject
    /// </summary>
	public void deactivateAllEffects()
	{
		int len = listActiveEffects.Count;
		for (int i = 0; i < len; i++)
		{
			Effect effect = listActiveEffects[i];
			EffectDeactivated(effect);
		}
		listActiveEffects.Clear();
	}

	/// <summary>
    /// Adds a new Effect to the Handler based on an existing Effect token.
    /// </summary>
    /// <param name="original">
    /// The Effect to add:
    /// </param>
	private void EffectActivated(Effect original, EffectCaster source)
	{
		Effect effect = new Effect(original);
		effect.source = source;
		effect.handler = this;
		listActiveEffects.Add(effect);

        // Calculate the effect's results on this GameObject:
		handleEffect(effect, true);

		if (effect.source != null)
		{
			effect.source.EffectActivated(effect);
		}
	}

	/// <summary>
    /// Deactivate an Effect on this GameObject:
    /// </summary>
    /// <param name="effect"></param>
	private void EffectDeactivated(Effect effect)
	{
        // Revert the Effect's effects on this GameObject:
		handleEffect(effect, false);

		if (effect.source != null)
		{
			effect.source.EffectDeactivated(effect);
		}
	}

	/// <summary>
    /// Look at Effect.type and calculate the Effect's results:
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="activated"></param>
	private void handleEffect(Effect effect, bool activated)
	{
		Transform target = transform;
		
		switch (effect.type)
		{
			case Effect.EffectType.None:
				break;
	
			case Effect.EffectType.AttackSpeedMultiplier:
				Enemy c = GetComponent<Enemy>();
				if (c != null)
				{
					if (activated)
					{
						c.firingInterval /= effect.value;
					}
					else
					{
						c.firingInterval *= effect.value;
					}
				}
				break;
	
			case Effect.EffectType.MovementSpeedMultiplier:
				Enemy d = GetComponent<Enemy>();
				if (d != null)
				{
					if (activated)
					{
						d.aiMover.speed *= effect.value;
					}
					else
					{
						d.aiMover.speed /= effect.value;
					}
				}
				break;
	
			case Effect.EffectType.ScaleMultiplier:
				Vector3 scale = target.localScale;
				if (activated)
				{
					scale *= effect.value;
				}
				else
				{
					scale /= effect.value;
				}
				target.localScale = scale;
				break;
		}
	}
}
