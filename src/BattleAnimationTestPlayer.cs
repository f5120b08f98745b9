/*
 * Replays recorded battle turns through a BattleManager as a test player. Each PlayAnimation call
 * builds an enemy feed from the inspector settings and takes the next recorded turn string from
 * datas. It decodes that string into the shared turns list, then hands both to the manager and
 * starts play. The panel adds a SKIP button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AL;

public class BattleAnimationTestPlayer : AnimationTestPlayer
{
	#region SerializeField

	public BattleManager battleManager;

    [System.Serializable]
    public struct EnemyData
    {
        public string idEnemy_irregular;

        public string idEnemy_boss;

        public string idEnemy_exceptional;

        public string idEnemy_intruder;

        public int enemyLevel;
    }

    public EnemyData enemyData;

    public EnemyType enemyType;
    
    public string battleImageName;

	public int[] idServants;

	#endregion

	private List<LSHandler.Turn> turns = new List<LSHandler.Turn>();
	
	/// <summary>
	/// Overridden with an empty body, so the base start-up code does not run.
	/// </summary>
	protected override void Start()
	{
        // none
	}

	protected override void DrawPanel()
	{
		base.DrawPanel();

        if (DrawButtonMenu("SKIP"))
        {
            battleManager.Skip();
        }
	}
    
	protected override void PlayAnimation()
	{
        LSHandler.FeedBattle feedBattle = MakeFeedBattle();
        // Post-increment uses the record at the current index and then advances it, so successive
        // calls play successive records.
        string turnData = datas[playdataNumber++];

		MakeTurnData(turnData);

		// Play
		battleManager.SetData(feedBattle, idServants, turns, battleImageName);
		battleManager.Play();
	}

    private LSHandler.FeedBattle MakeFeedBattle()
    {
        LSHandler.FeedBattle feedBattle = new LSHandler.FeedBattle();
        ((LSHandler._Feed)feedBattle).iState = 2;

        switch (enemyType)
        {
            case EnemyType.Irregular:
                feedBattle.idEnemy = enemyData.idEnemy_irregular;
                break;

            case EnemyType.Boss:
                feedBattle.idEnemy = enemyData.idEnemy_boss;
                break;

            case EnemyType.Exceptional:
                feedBattle.idEnemy = enemyData.idEnemy_exceptional;
                // Only the Exceptional case sets a level; the other cases leave iLV at its
                // default.
                feedBattle.iLV = enemyData.enemyLevel;
                break;

            case EnemyType.Intruder:
                feedBattle.idEnemy = enemyData.idEnemy_intruder;
                break;
        }

        return feedBattle;
    }

	private void MakeTurnData(string turnData)
	{
		// Cleared first because the same list field is reused on every play.
		turns.Clear();

		IList jsonList = Util.JsonDecode(turnData) as IList;
		foreach (object item in jsonList)
		{
			LSHandler.Turn turn = new LSHandler.Turn();
			Util.GetFields(turn, item);
			turns.Add(turn);
		}
	}
    
}
