/*
 * Drives the raid boss summon effect. It stores an enemy id and an end callback set by the summon
 * scene. ShowBossPlayer activates the enemy appear player, plays it for that enemy and passes the
 * player's end on to the stored callback.
 */
using UnityEngine;
using System;

public class RaidSummonPlayer : MonoBehaviour {

    [SerializeField]
    private ParticleSystem startParticle;

    [SerializeField]
    private ParticleSystem circleParticle;

    [SerializeField]
    private GameObject Gacha_BG;

    [SerializeField]
    private UnityEngine.Animation _enemyAppearAnimation;

    [SerializeField]
    private EnemyAppearPlayer _enemyAppearPlayer;

    private string _idEnemy;
    private const string EnemyAppearAnimationClipName = "EnemyAppear01";

    private Action _hideDelegate;

    public void PlayStartParticle() {
        startParticle.Play();
    }

    public void SetIdEnemy(string idEnemy) {
        _idEnemy = idEnemy;
    }

    public void ShowBossPlayer() {
        _enemyAppearPlayer.gameObject.SetActive(true);
        _enemyAppearPlayer.SetHideDelegate(EndRaidBossSummon);
        _enemyAppearPlayer.Play(_idEnemy);
    }

    private void EndRaidBossSummon() {
        // A null callback is skipped, so ending without a SetHideDelegate call does nothing.
        if(_hideDelegate != null) {
            _hideDelegate();
        }
    }

    public void SetHideDelegate(Action hideDelegate) {
        _hideDelegate = hideDelegate;
    }
}
