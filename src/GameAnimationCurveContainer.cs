/*
 * Holds animation tuning values: curves, durations and scales for the food attack, dungeon
 * movement and puzzle block effects. They are serialized on a single asset that
 * CustomAsset<T>.Instance loads once from Resources and caches statically. Callers read the values
 * through properties, and four of the curves also have setters.
 */
using UnityEngine;

/// <summary>
/// Using itself as T gives the class the static Instance. The asset file must be named after this
/// type, because the load path is CustomAsset/ followed by the type name.
/// </summary>
public class GameAnimationCurveContainer : CustomAsset<GameAnimationCurveContainer>
{
	[SerializeField] private AnimationCurve m_NormalLiner = null;
	[SerializeField] private AnimationCurve m_FoodToAttackMove;
	[SerializeField] private float m_FoodToAttackMoveTime;
	[SerializeField] private Vector3 m_FoodAttackStartScale;
	[SerializeField] private float m_FoodToAttackWaitTime;
	[SerializeField] private AnimationCurve m_FoodAttackScale;
	[SerializeField] private Vector3 m_FoodAttackTargetScaleValue;
	[SerializeField] private float m_FoodAttackScaleTime;
	[SerializeField] private AnimationCurve m_DungeonMoveYCurve;
	[SerializeField] private AnimationCurve m_DungeonMoveYContiueCurve;
	[SerializeField] private float m_DungeonMoveYValue;
	[SerializeField] private float m_DungeonMoveTime;
	[SerializeField] private float m_DungoneMoveFrontTransformScale;
	[SerializeField] private AnimationCurve m_AttackPlateCurve01;
	[SerializeField] private AnimationCurve m_PuzzleBlockBounce;
	[SerializeField] private AnimationCurve m_AssistantComboDamgaAdd;
	[SerializeField] private AnimationCurve m_BlockExplosionDrop;
	[SerializeField] private AnimationCurve m_BombEffectBlock;

	public float DungeonMoveTime
	{
		get 
		{
			return m_DungeonMoveTime;
		}
	}

	public AnimationCurve NormalLiner
	{
		get
		{
			return m_NormalLiner;
		}
	}

	public AnimationCurve FoodAttackScale
	{
		get
		{
			return m_FoodAttackScale;
		}
	}

	public AnimationCurve FoodToAttackMove
	{
		get
		{
			return m_FoodToAttackMove;
		}
	}

	public float FoodToAttackMoveTime
	{
		get
		{
			return m_FoodToAttackMoveTime;
		}
	}

	public float FoodAttackScaleTime
	{
		get
		{
			return m_FoodAttackScaleTime;
		}
	}

	public float FoodToAttackWaitTime
	{
		get
		{
			return m_FoodToAttackWaitTime;
		}
	}

	public Vector3 FoodAttackTargetScaleValue
	{
		get
		{
			return m_FoodAttackTargetScaleValue;
		}
	}

	public Vector3 FoodAttackStartScale
	{
		get
		{
			return m_FoodAttackStartScale;
		}
	}

	public AnimationCurve DungeonMoveYCurve
	{
		get
		{
			return m_DungeonMoveYCurve;
		}
	}

	public float DungeonMoveYValue
	{
		get
		{
			return m_DungeonMoveYValue;
		}
	}

	public float DungoneMoveFrontTransformScale
	{
		get
		{
			return m_DungoneMoveFrontTransformScale;
		}
	}

	public AnimationCurve DungeonMoveYContiueCurve
	{
		get
		{
			return m_DungeonMoveYContiueCurve;
		}
	}


	public AnimationCurve AttackPlateCurve01
	{
		get
		{
			return m_AttackPlateCurve01;
		}
	}

	public AnimationCurve PuzzleBlockBounce
	{
		get
		{
			return m_PuzzleBlockBounce;
		}
		// The setter writes to the single cached asset, so the new curve is seen by every later
		// caller of Instance, not just the one that set it.
		set
		{
			m_PuzzleBlockBounce = value;
		}
	}

	public AnimationCurve AssistantComboDamgaAdd
	{
		get
		{
			return m_AssistantComboDamgaAdd;
		}
		// Same shared-instance effect as the PuzzleBlockBounce setter.
		set
		{
			m_AssistantComboDamgaAdd = value;
		}
	}

	public AnimationCurve BlockExplosionDrop
	{
		get
		{
			return m_BlockExplosionDrop;
		}
		// Same shared-instance effect as the PuzzleBlockBounce setter.
		set
		{
			m_BlockExplosionDrop = value;
		}
	}

	public AnimationCurve BombEffectBlock
	{
		get
		{
			return m_BombEffectBlock;
		}
		// Same shared-instance effect as the PuzzleBlockBounce setter.
		set
		{
			m_BombEffectBlock = value;
		}
	}
}
