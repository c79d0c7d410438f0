/*
 * Defines eight directions plus None, and four axes through them: Vertical, Horizontal, Direct
 * (UpRight to DownLeft) and Inverse (UpLeft to DownRight), as GetAxis pairs them. Static helpers
 * project a direction onto an axis, find its opposite, name its axis, and swap its ends along a
 * chosen axis. None and other unlisted inputs fall into default branches rather than throwing.
 */
using UnityEngine;
using System;

public abstract class Direction8{
	public enum Direction{
		Up,
		Down,
		Left,
		Right,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight,
		None
	}

	public enum Axis{
		Vertical,
		Horizontal,
		Direct,
		Inverse
	}

	/// <summary>
	/// Enum.GetValues returns all nine members in declared order with None last, so a loop over
	/// this array also visits None.
	/// </summary>
	public static Direction[] GetDirections(){
		return (Direction[])Enum.GetValues(typeof(Direction));
	}

	/// <summary>
	/// Keeps the part of dir that lies along axis: on Vertical, UpLeft gives Up, and on Horizontal
	/// it gives Left. Left on Vertical has no such part and gives None. On a diagonal axis both
	/// neighboring cardinals count, so on Direct both Up and Right give UpRight.
	/// </summary>
	public static Direction GetComponent(Direction dir, Axis axis){
		switch(axis){
		case Axis.Vertical:
		default:
			switch(dir){
			case Direction.Up:
			case Direction.UpLeft:
			case Direction.UpRight:
				return Direction.Up;
			case Direction.Down:
			case Direction.DownLeft:
			case Direction.DownRight:
				return Direction.Down;
			default:
				return Direction.None;
			}
		case Axis.Horizontal:
			switch(dir){
			case Direction.Left:
			case Direction.UpLeft:
			case Direction.DownLeft:
				return Direction.Left;
			case Direction.Right:
			case Direction.UpRight:
			case Direction.DownRight:
				return Direction.Right;
			default:
				return Direction.None;
			}
		case Axis.Direct:
			switch(dir){
			case Direction.Up:
			case Direction.Right:
			case Direction.UpRight:
				return Direction.UpRight;
			case Direction.Down:
			case Direction.Left:
			case Direction.DownLeft:
				return Direction.DownLeft;
			default:
				return Direction.None;
			}
		case Axis.Inverse:
			switch(dir){
			case Direction.Up:
			case Direction.Left:
			case Direction.UpLeft:
				return Direction.UpLeft;
			case Direction.Down:
			case Direction.Right:
			case Direction.DownRight:
				return Direction.DownRight;
			default:
				return Direction.None;
			}
		}
	}

	/// <summary>
	/// DownLeft and None both reach the default branch and return UpRight.
	/// </summary>
	public static Direction GetOppositeDirection(Direction dir)
	{
		switch(dir){
		case Direction.Up:
			return Direction.Down;
		case Direction.Down:
			return Direction.Up;
		case Direction.Left:
			return Direction.Right;
		case Direction.Right:
			return Direction.Left;
		case Direction.UpLeft:
			return Direction.DownRight;
		case Direction.UpRight:
			return Direction.DownLeft;
		case Direction.DownRight:
			return Direction.UpLeft;
		default:
			return Direction.UpRight;
		}
	}

	/// <summary>
	/// None falls through the switch and is reported as Vertical.
	/// </summary>
	public static Axis GetAxis(Direction dir){
		switch(dir){
		case Direction.Up:
		case Direction.Down:
			return Axis.Vertical;
		case Direction.Left:
		case Direction.Right:
			return Axis.Horizontal;
		case Direction.UpRight:
		case Direction.DownLeft:
			return Axis.Direct;
		case Direction.UpLeft:
		case Direction.DownRight:
			return Axis.Inverse;
		}
		return Axis.Vertical;
	}

	/// <summary>
	/// Swaps the ends of dir along axis and leaves directions perpendicular to it unchanged. For
	/// example, Horizontal turns UpLeft into UpRight and keeps Up. On Direct, Up and Right trade
	/// places, as do Down and Left, while UpLeft and DownRight stay. Inverse works the same way
	/// about its own diagonal.
	/// </summary>
	public static Direction GetOppositeDirection(Direction dir, Axis axis) {
		switch(axis){
		case Axis.Vertical:
		default:
			switch(dir){
			case Direction.Up:
				return Direction.Down;
			case Direction.Down:
				return Direction.Up;
			case Direction.UpLeft:
				return Direction.DownLeft;
			case Direction.UpRight:
				return Direction.DownRight;
			case Direction.DownRight:
				return Direction.UpRight;
			case Direction.Left:
			case Direction.Right:
				return dir;
			default:
				// DownLeft and None both end up here and give UpLeft.
				return Direction.UpLeft;//DownLeft
			}
		case Axis.Horizontal:
			switch(dir){
			case Direction.Left:
				return Direction.Right;
			case Direction.Right:
				return Direction.Left;
			case Direction.UpLeft:
				return Direction.UpRight;
			case Direction.UpRight:
				return Direction.UpLeft;
			case Direction.DownRight:
				return Direction.DownLeft;
			case Direction.Up:
			case Direction.Down:
				return dir;
			default:
				// DownLeft and None both end up here and give DownRight.
				return Direction.DownRight;//DownLeft
			}
		case Axis.Direct:
			switch(dir){
			case Direction.UpRight:
				return Direction.DownLeft;
			case Direction.Up:
				return Direction.Right;
			case Direction.Down:
				return Direction.Left;
			case Direction.Left:
				return Direction.Down;
			case Direction.Right:
				return Direction.Up;
			case Direction.UpLeft:
			case Direction.DownRight:
				return dir;
			default:
				return Direction.UpRight;
			}
		case Axis.Inverse:
			switch(dir){
			case Direction.UpLeft:
				return Direction.DownRight;
			case Direction.DownRight:
				return Direction.UpLeft;
			case Direction.Up:
				return Direction.Left;
			case Direction.Down:
				return Direction.Right;
			case Direction.Left:
				return Direction.Up;
			case Direction.Right:
				return Direction.Down;
			default:
				return dir;
			}
		}
	}

}
