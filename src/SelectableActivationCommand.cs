/*
 * Serializable record of a command string, its display text and sound.
 */
using System;

[Serializable]
public class SelectableActivationCommand {
	public string ActivationCommand = string.Empty;
	public string ActivationCommandDisplayString = string.Empty;
	public string ActivationSound = string.Empty;
}
