/*
 * Tracks one active skill through the Unavailable, Available, Executing and Rollback states. Its
 * level, current power, robot flag and end-of-use and rollback deadlines are kept in ObscuredPrefs
 * under keys suffixed with id. UpdateData rebuilds the state by comparing those deadlines with
 * TimeManager's network time. Use records new deadlines and starts a Timer for the duration; when
 * that timer completes, the skill moves into rollback. Rollback progress is polled by subscribing
 * OnRollbackUpdate to TimeManager.onTimeHightUpdate until no time remains, and listeners follow
 * every stage through the public Action fields.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ActiveSkill", menuName = "ScriptableObject/ActiveSkill", order = 1)]
public class ActiveSkill : ScriptableObject
{
	public Action<E_ActiveSkillStatus> onChangeStatus;

	public Action<int> onDurationTimerComplete;

	public Action<float, float> onDurationTimerUpdate;

	public Action<float, float> onRollbackUpdate;

	private E_ActiveSkillStatus status;

	/// <summary>
	/// Seconds taken off the remaining rollback in GetRollbackTime; it is held only in memory and
	/// every call to Use clears it.
	/// </summary>
	private float reduceRollback;

	private Timer timer;

	public int id;

	public ObscuredFloat initValue;

	public ObscuredFloat power;

	public bool isVariableInteger;

	public ObscuredDouble initCost;

	public ObscuredFloat costModifier;

	public ObscuredFloat rollbackDuration;

	public ObscuredFloat effectPeroid;

	public ObscuredInt unlockLevel;

	public E_EffectType effectType;

	public bool isHeroEffect;

	public Color color;

	/// <summary>
	/// Zero counts as locked: UpdateData and OnDurationTimerComplete only lead to Available or
	/// Rollback when this is above zero.
	/// </summary>
	public int Level
	{
		get
		{
			return ObscuredPrefs.GetInt("active_skill_level_" + id);
		}
		set
		{
			ObscuredPrefs.SetInt("active_skill_level_" + id, value);
		}
	}

	public E_ActiveSkillStatus Status
	{
		get
		{
			return status;
		}
		// Raises onChangeStatus on every assignment, even when the value is unchanged; code that
		// writes the status field directly bypasses the event.
		set
		{
			status = value;
			if (onChangeStatus != null)
			{
				onChangeStatus(status);
			}
		}
	}

	/// <summary>
	/// Duration, Rollback, Power and Price live only in memory, unlike the ObscuredPrefs-backed
	/// properties; Use reads Duration and Rollback as seconds.
	/// </summary>
	public ObscuredFloat Duration
	{
		get;
		set;
	}

	public ObscuredFloat Rollback
	{
		get;
		set;
	}

	public ObscuredFloat Power
	{
		get;
		set;
	}

	public ObscuredDouble Price
	{
		get;
		set;
	}

	public float CurrentPower
	{
		get
		{
			return ObscuredPrefs.GetFloat("active_skill_current_power_" + id);
		}
		set
		{
			ObscuredPrefs.SetFloat("active_skill_current_power_" + id, value);
		}
	}

	public bool IsUseRobot
	{
		get
		{
			return ObscuredPrefs.GetBool("active_is_use_robot_" + id);
		}
		set
		{
			ObscuredPrefs.SetBool("active_is_use_robot_" + id, value);
		}
	}

	public long EndUseDateTime
	{
		get
		{
			return ObscuredPrefs.GetLong("active_end_use_date_time_" + id);
		}
		set
		{
			ObscuredPrefs.SetLong("active_end_use_date_time_" + id, value);
		}
	}

	public long RollbackDateTime
	{
		get
		{
			return ObscuredPrefs.GetLong("active_skill_rollback_date_time_" + id);
		}
		set
		{
			ObscuredPrefs.SetLong("active_skill_rollback_date_time_" + id, value);
		}
	}

	public void UpdateData()
	{
		// Resets the field without firing onChangeStatus. An unfinished use is checked before the
		// level, so it reports Executing even at level zero. No timer is started here; Resume
		// starts one from the remaining time.
		status = E_ActiveSkillStatus.Unavailable;
		if (EndUseDateTime > TimeManager.Instance.NetworkDateTime.Ticks)
		{
			Status = E_ActiveSkillStatus.Executing;
		}
		else if (Level > 0)
		{
			if (RollbackDateTime > TimeManager.Instance.NetworkDateTime.Ticks)
			{
				StartRollback();
			}
			else
			{
				Status = E_ActiveSkillStatus.Available;
			}
		}
		else
		{
			Status = E_ActiveSkillStatus.Unavailable;
		}
	}

	public void Wipe()
	{
		Level = 0;
		EndUseDateTime = 0L;
		RollbackDateTime = 0L;
		status = E_ActiveSkillStatus.Unavailable;
		// Delegate.Remove matches on target and method, so a fresh Action over OnRollbackUpdate
		// removes this skill's existing subscription.
		TimeManager.onTimeHightUpdate = (Action)Delegate.Remove(TimeManager.onTimeHightUpdate, new Action(OnRollbackUpdate));
		if (timer != null)
		{
			timer.Stop();
			timer = null;
		}
	}

	public void Activate()
	{
		Status = E_ActiveSkillStatus.Available;
		Level = 1;
		EndUseDateTime = 0L;
		RollbackDateTime = 0L;
	}

	public void Use(bool isUseRobot, float curentPower)
	{
		CurrentPower = curentPower;
		reduceRollback = 0f;
		IsUseRobot = isUseRobot;
		EndUseDateTime = TimeManager.Instance.NetworkDateTime.AddSeconds(Duration).Ticks;
		// With the robot the rollback deadline is left unchanged, and if it is still ahead,
		// rollback polling stops while the skill executes. Example: Duration 10 and Rollback 60 at
		// time T give deadlines of T+10s and T+60s, so 50 s of rollback remain when the duration
		// ends.
		if (!IsUseRobot)
		{
			RollbackDateTime = TimeManager.Instance.NetworkDateTime.AddSeconds(Rollback).Ticks;
		}
		else if (RollbackDateTime > TimeManager.Instance.NetworkDateTime.Ticks)
		{
			TimeManager.onTimeHightUpdate = (Action)Delegate.Remove(TimeManager.onTimeHightUpdate, new Action(OnRollbackUpdate));
		}
		StartDurationTimer(Duration);
	}

	public void Resume()
	{
		// Restarts the timer for the seconds left until EndUseDateTime, for example after
		// UpdateData has set Executing.
		StartDurationTimer(SystemExtensions.ToSeconds(EndUseDateTime - TimeManager.Instance.NetworkDateTime.Ticks));
	}

	private void StartDurationTimer(float time)
	{
		Status = E_ActiveSkillStatus.Executing;
		if (timer != null)
		{
			timer.Stop();
		}
		timer = new Timer(time, OnDurationTimerComplete, OnDurationTimerUpdate, null, false);
	}

	private void OnDurationTimerComplete()
	{
		timer.Stop();
		timer = null;
		if (onDurationTimerComplete != null)
		{
			onDurationTimerComplete(id);
		}
		// A skill at level zero goes straight to Unavailable instead of entering rollback.
		if (Level > 0)
		{
			StartRollback();
			return;
		}
		Status = E_ActiveSkillStatus.Unavailable;
	}

	private void OnDurationTimerUpdate(float remainedTime, float totalTime)
	{
		if (onDurationTimerUpdate != null)
		{
			onDurationTimerUpdate(remainedTime, totalTime);
		}
	}

	public void RefreshRollback()
	{
		RollbackDateTime = 0L;
		// Outside Rollback only the deadline is cleared; in Rollback the skill becomes Available
		// at once.
		if (status == E_ActiveSkillStatus.Rollback)
		{
			OnRollbackComplete();
		}
	}

	public void ReduceRollback(float time)
	{
		reduceRollback = time;
	}

	public float GetRollbackTime()
	{
		// Example: 30 s left before the deadline with reduceRollback at 10 gives 20. A result of
		// zero or less ends rollback in OnRollbackUpdate.
		return SystemExtensions.ToSeconds(RollbackDateTime - TimeManager.Instance.NetworkDateTime.Ticks) - reduceRollback;
	}

	private void StartRollback()
	{
		Status = E_ActiveSkillStatus.Rollback;
		// Removing before adding keeps a single subscription even if StartRollback runs twice. The
		// immediate update completes rollback at once if the deadline has already passed.
		TimeManager.onTimeHightUpdate = (Action)Delegate.Remove(TimeManager.onTimeHightUpdate, new Action(OnRollbackUpdate));
		TimeManager.onTimeHightUpdate = (Action)Delegate.Combine(TimeManager.onTimeHightUpdate, new Action(OnRollbackUpdate));
		OnRollbackUpdate();
	}

	private void OnRollbackComplete()
	{
		Status = E_ActiveSkillStatus.Available;
		TimeManager.onTimeHightUpdate = (Action)Delegate.Remove(TimeManager.onTimeHightUpdate, new Action(OnRollbackUpdate));
	}

	private void OnRollbackUpdate()
	{
		float rollbackTime = GetRollbackTime();
		if (rollbackTime <= 0f)
		{
			OnRollbackComplete();
		}
		else
		{
			if (onRollbackUpdate != null)
			{
				// Passes the remaining seconds together with the full Rollback length.
				onRollbackUpdate(rollbackTime, Rollback);
			}
		}
	}
}
