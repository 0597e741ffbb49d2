/*
 * Pairs a game mode with a level number; the infinite-mode factory always uses level 0.
 */
using System;

public class RoundInfo
{
	public GameMode GameMode;
	public Byte LevelNumber;

	public RoundInfo(GameMode gameMode, Byte levelCode)
	{
		GameMode = gameMode;
		LevelNumber = levelCode;
	}

	public static RoundInfo InfiniteMode()
	{
		return new RoundInfo(GameMode.Infinite, 0);
	}

	public static RoundInfo IterationMode(Byte levelCode)
	{
		return new RoundInfo(GameMode.Iteration, levelCode);
	}
}
