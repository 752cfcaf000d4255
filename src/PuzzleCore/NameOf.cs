using System;
using System.Linq.Expressions;

namespace PuzzleCore
{
	/// <summary>
	/// The name of a member of T, taken from an expression such as l => l.levels, so a serialized
	/// key follows a rename.
	/// </summary>
	public static class NameOf<T>
	{
		/// <summary>
		/// With fullPath, a nested member gives its dotted path (l => l.a.b gives "a.b"); otherwise
		/// the last member's name.
		/// </summary>
		public static string Property<TMember>(Expression<Func<T, TMember>> member, bool fullPath)
		{
			Expression body = member.Body;
			if (body is UnaryExpression unary)
			{
				body = unary.Operand;
			}
			var access = body as MemberExpression;
			if (access == null)
			{
				throw new ArgumentException("Not a member access: " + member);
			}
			string name = access.Member.Name;
			while (fullPath && access.Expression is MemberExpression parent)
			{
				name = parent.Member.Name + "." + name;
				access = parent;
			}
			return name;
		}
	}
}
