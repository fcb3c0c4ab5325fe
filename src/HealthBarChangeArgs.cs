/*
 * Payload of ChangeHealthBar: which bar, new and maximum health, and a completion callback.
 */
using System;

public class HealthBarChangeArgs
{
    public bool isPlayer;

    public int currentHealth;

    public int maxHealth;

    public Action finishAnimAct;
}
