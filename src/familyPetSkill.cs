/*
 * Tracks whether one pet skill is unlocked by comparing the bound pet's level with a threshold.
 * Reset binds a pet and recomputes the state, and each later level change of that pet rechecks it.
 */
using System;
using UnityEngine;
using Logic;
using GameDefines;
using GameLogic;

public class familyPetSkill
{
	public Action Event_SkillUnlocked;
	
	private int skillId;
	private string skillName;
	private string skillDescription;
	private FamilyPet mFamilyPet;
	private bool mUnlock;
	public int unlockLevel = 10;  //解锁等级

	//constructor
	public familyPetSkill()
	{
	}
	
	public string SkillName
	{
		get
		{
			return skillName;
		}
	}
	
	public string SkillDescription
	{
		get
		{
			return skillDescription;
		}
	}
	
	public int SkillId
	{
		get
		{
			return skillId;
		}
	}
	
	public int UnlockLevel
	{
		get
		{
			return unlockLevel;
		}
	}
	
	public bool IsUnlocked
	{
		get
		{
			return mUnlock;
		}
	}
	
	bool CheckUnlock()
	{
		return mFamilyPet != null && mFamilyPet.Level >= unlockLevel;
	}
	
	public void Reset(FamilyPet familyPet, int skillIndex, int skillId)
	{
		// Unhooking the previous pet first keeps repeated Reset calls from leaving stale handlers
		// on the old pet.
		if (mFamilyPet != null)
		{
			mFamilyPet.Event_PetLevelChanged -= OnPetLevelChanged;
		}
		
		mFamilyPet = familyPet;
		// The threshold rises 20 per index: index 0 gives 10, and index 2 gives 50.
		unlockLevel = skillIndex * 20 + 10;
		mUnlock = CheckUnlock();
		this.skillId = skillId;
		skillName = string.Empty;
		skillDescription = string.Empty;
		
		if (mFamilyPet != null)
		{
			mFamilyPet.Event_PetLevelChanged += OnPetLevelChanged;
		}
	}
	
	void OnPetLevelChanged()
	{
		bool oldState = mUnlock;
		mUnlock = CheckUnlock();
		
		// This fires on either transition, including a relock if the level drops.
		if (oldState != mUnlock && Event_SkillUnlocked != null)
		{
			Event_SkillUnlocked();
		}
	}
}
