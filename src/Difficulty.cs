/// <summary>
/// The three worlds, in world id order (0 Easy, 1 Medium, 2 Hard).
/// </summary>
public enum Difficulty { Easy, Medium, Hard }
