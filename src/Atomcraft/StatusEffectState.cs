using System;
using System.Collections.Generic;

namespace Atomcraft;

public class StatusEffectState
{
	private readonly Dictionary<StatusEffectEnum, float> _timers = [];

	StatusEffectEnum Current;
	StatusEffectEnum Previous;

	public void AddEffect(StatusEffectEnum effect)
	{
		Current |= effect;
		// Dropping the timer makes the effect permanent, so Process can never expire it.
		_timers.Remove(effect); // Remove timer if it exists, effect is now permanent
	}

	public void RemoveEffect(StatusEffectEnum effect)
	{
		Current &= ~effect;
		_timers.Remove(effect); // Also remove any timers
	}

	// Set or unset a normal effect
	public void SetEffects(StatusEffectEnum effect, bool isSet)
	{
		if (isSet)
			AddEffect(effect);
		else
			RemoveEffect(effect);
	}

	// Add a timed effect
	public void AddTimedEffect(StatusEffectEnum effect, float duration)
	{
		Current |= effect;

		// If there's an existing timer, update it. Otherwise set it fresh
		if (_timers.TryGetValue(effect, out var value))
		{
			// Stacks durations, so 3 remaining plus 2 added gives 5.
			_timers[effect] = _timers.GetValueOrDefault(effect, 0) + duration;
		}
		else
		{
			_timers[effect] = duration;
		}
	}

	//query a timed effect
	public float GetRemainingDuration(StatusEffectEnum effect)
	{
		// Permanent or absent effects both return 0.
		return _timers.GetValueOrDefault(effect);
	}

	// Check if a timed effect is active
	public bool IsTimedEffectActive(StatusEffectEnum effect)
	{
		return _timers.ContainsKey(effect);
	}

	public bool HasEffect(StatusEffectEnum effect)
	{
		// True only when every flag in the argument is set; passing None always returns true.
		return (Current & effect) == effect;
	}

	public bool HasAnyEffect()
	{
		return Current != 0;
	}

	public bool Process(float elapsed)
	{
		var expired = StatusEffectEnum.None;

		// Update timers and collect expired effects
		foreach (var effect in _timers.Keys)
		{
			_timers[effect] -= elapsed;
			if (_timers[effect] <= 0)
				expired |= effect;
		}

		// Remove expired effects
		if (expired != 0)
		{
			var allFlags = Enum.GetValues<StatusEffectEnum>();
			foreach (var flag in allFlags)
			{
				// Expiry is matched per single enum value, and the None value is skipped so it is
				// not removed.
				if (flag != 0 && (expired & flag) == flag)
				{
					_timers.Remove(flag);
					Current &= ~flag;
				}
			}
		}

		// Also reports changes made by Add or Remove since the last check, not only timer expiry.
		return UpdateAndCheckForChanges();
	}

	public bool UpdateAndCheckForChanges()
	{
		if (Current != Previous)
		{
			// Stores the state so each change is reported only once.
			Previous = Current;
			return true;
		}

		return false;
	}
}
