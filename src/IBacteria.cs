/*
 * Defines the game's state values and the contract every bacterium exposes for selection, team,
 * combat and healing.
 */
using UnityEngine;

public enum GameState
{
	Running,
	Paused,
	PlayerWon,
	PlayerFailed,
	Starting,
	Finishing
}

public interface IBacteria{
	bool IsSelected ();
	Team GetTeam ();
	void Attack (IBacteria target);
	void Heal (float amount);
	void TakeDamage (float amount, Virus instigator);
	Transform GetAttackingCenter ();
	float GetDamage ();
	GameObject GetGameobject ();
}
