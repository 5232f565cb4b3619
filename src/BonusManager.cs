/*
 * Spawns bonuses on a timer during the race until wantedBonusInWorld are present, cycling through
 * one of two type sequences and a shuffled set of spawn positions. Start picks the sequence at
 * random and records the positions of objects tagged "bonuses", raised 1.9 units. It then destroys
 * those marker objects and shuffles the positions. OnLevelStarted finds the game and sound
 * managers and lets Update run; Update calls CreateBonus every 5 seconds while the count is below
 * the target. OnBonusTaken, broadcast by Bonus, lowers the count so that spawning resumes, and
 * DestructionTargetReached stops TIME bonuses from being chosen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DD;

public class BonusManager : MonoBehaviour
{
	public Bonus.BonusType[] bonusSequence1;
	public Bonus.BonusType[] bonusSequence2;
	public int wantedBonusInWorld;
	public GameObject turboBonusPrefab;
	public GameObject timeBonusPrefab;
	public GameObject energyBonusPrefab;

	protected Bonus.BonusType[] bonusSequence;
	protected DD_GameManager gameManager;
	protected DD_SoundsManager soundsManager;

	protected bool started = false;
	protected int bonusIndex = 0;
	/// <summary>
	/// CreateBonus increments this and OnBonusTaken decrements it; Update compares it with
	/// wantedBonusInWorld.
	/// </summary>
	public int bonusInWorld = 0;
	/// <summary>
	/// A value of -1 means no spawn is scheduled; Update then schedules one 5 seconds ahead.
	/// </summary>
	protected float nextBonusSpawnTime;
	protected Vector3[] bonusValidPosList;
	protected List<GameObject> bonusInWorldList;
	protected int bonusValidPosIndex = 0;
	protected int bonusNameIndex = 0;

	protected bool enableBonusTime = false;
	
	void OnLevelStarted()
	{
		this.gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<DD_GameManager>();
		this.soundsManager = GameObject.FindGameObjectWithTag("GameSoundManager").GetComponent<DD_SoundsManager>();

		started = true;

		enableBonusTime = true;

	}

	void CreateBonus()
	{

		bonusInWorld++;

		GameObject bonusPrefab = null;

		// Entries are drawn in order, wrapping at the end of the sequence. Another entry is drawn
		// whenever a TIME entry comes up while enableBonusTime is false.
		bool breakIt = true;
		/////////////////////// create bonus
		do
		{

			breakIt = true;

			Bonus.BonusType type = bonusSequence[bonusIndex];
			bonusIndex++;
			if (bonusIndex >= bonusSequence.Length)
				bonusIndex = 0;
			// Only ENERGY, TIME and TURBO have a prefab to map to.
			switch (type)
			{
				case Bonus.BonusType.ENERGY:
					bonusPrefab = this.energyBonusPrefab;
					break;
				case Bonus.BonusType.TIME:
					bonusPrefab = this.timeBonusPrefab;
					break;
				case Bonus.BonusType.TURBO:
					bonusPrefab = this.turboBonusPrefab;
					break;
			}

			if (type == Bonus.BonusType.TIME && !enableBonusTime)
				breakIt = false;

		} while (!breakIt);

		// Walks forward through the shuffled positions until one lies at least √2 ≈ 1.41 units
		// from every bonus already in the world. Comparing sqrMagnitude against 2 avoids taking a
		// square root.
		if (bonusInWorldList.Count > 0)
		{

			bool breakItPos = true;
			do
			{
				breakItPos = true;

				for (int i = 0; i < bonusInWorldList.Count; i++)
				{
					float dist = (bonusInWorldList[i].transform.position - bonusValidPosList[bonusValidPosIndex]).sqrMagnitude;
					if (dist < 2.0f)
						breakItPos = false;
				}


				if (breakItPos == false)
				{

					bonusValidPosIndex++;
					if (bonusValidPosIndex >= bonusValidPosList.Length)
						bonusValidPosIndex = 0;

				}

			} while (!breakItPos);

		}

		// The numbered name makes each spawned bonus unique within the level.
		GameObject bonusGo = GameObject.Instantiate(bonusPrefab, bonusValidPosList[bonusValidPosIndex], Quaternion.identity) as GameObject;
		bonusGo.name = "bonus_" + bonusNameIndex;
		bonusGo.transform.parent = LevelRoot.Instance.Root;
		bonusNameIndex++;
		bonusInWorldList.Add(bonusGo);
		// Sent straight to the new Bonus so it looks up the game manager, which it needs before
		// its first trigger.
		bonusGo.SendMessage("OnLevelStarted");

		float coinScale = 1.6f;
		bonusGo.transform.localScale = new Vector3(coinScale, coinScale, coinScale);

		// Steps on so the next bonus starts its search from the following position.
		bonusValidPosIndex++;
		if (bonusValidPosIndex >= bonusValidPosList.Length)
			bonusValidPosIndex = 0;

	}

	void OnBonusTaken(GameObject bonusGO)
	{

		bonusInWorld--;
		this.bonusInWorldList.Remove(bonusGO);

	}

	void DestructionTargetReached()
	{
		enableBonusTime = false;
	}
	
	void Start()
	{
		started = false;
		bonusIndex = 0;
		bonusInWorld = 0;
		nextBonusSpawnTime = -1;

		// Range(0, 10000) % 2 gives 0 or 1, which picks sequence 1 or sequence 2 about equally
		// often.
		int bonusSequenceChoice = UnityEngine.Random.Range(0, 10000) % 2;
		if (bonusSequenceChoice == 0)
			bonusSequence = bonusSequence1;
		else
			bonusSequence = bonusSequence2;

		bonusInWorldList = new List<GameObject>();
		bonusNameIndex = 0;

		///////////////////////// init bonus position
		GameObject[] bonusGO = GameObject.FindGameObjectsWithTag("bonuses");
		int bonusGOSize = bonusGO.Length;
		bonusValidPosList = new Vector3[bonusGOSize];
		bonusValidPosIndex = 0;
		List<Vector3> bonusUnsortedList = new List<Vector3>();

		for (int i = 0; i < bonusGOSize; i++)
		{
			bonusUnsortedList.Add(bonusGO[i].transform.position + new Vector3(0, 1.9f, 0));
			GameObject.Destroy(bonusGO[i]);
		}


		// Each pass moves a random remaining position into the next slot and removes it from the
		// pool, so bonusValidPosList ends up as a random ordering of the markers.
		for (int i = 0; i < bonusGOSize; i++)
		{
			int posIndex = UnityEngine.Random.Range(0, bonusUnsortedList.Count);
			bonusValidPosList[i] = bonusUnsortedList[posIndex];
			bonusUnsortedList.RemoveAt(posIndex);
		}
	}
	
	void Update()
	{
		if(!started) return;

		if (gameManager.GameState != DD_GameManager.GameStates.Race)
			return;

		if (bonusInWorld < wantedBonusInWorld)
		{


			float time = TimeManager.Instance.MasterSource.TotalTime;

			// Example: the first frame found below the target at TotalTime 12 schedules a spawn
			// for 17. The bonus appears on the first frame after 17, and the next one is scheduled
			// 5 seconds later unless the target has been reached.
			if (nextBonusSpawnTime < 0)
			{
				nextBonusSpawnTime = time + 5.0f;
			}

			if (nextBonusSpawnTime < time)
			{
				CreateBonus();

				if (bonusInWorld >= wantedBonusInWorld)
				{
					nextBonusSpawnTime = -1;
				}
				else
				{

					nextBonusSpawnTime = time + 5.0f;

				}

			}

		}

	}


}
