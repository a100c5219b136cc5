/*
 * Declares four clone kinds with fixed integer values 0 to 3.
 */
using UnityEngine;

public enum CloneType {Normal = 0, Buddy = 1, Dumb = 2, PowerUpBuddy = 3};
