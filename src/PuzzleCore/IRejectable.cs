/*
 * Defines anything that can be rejected with an Exception.
 */
using System;

namespace PuzzleCore
{
	public interface IRejectable
	{
		void Reject (Exception ex);
	}
}
