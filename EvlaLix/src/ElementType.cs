/*
 * Lists eight element kinds, numbered zero to seven in declared order.
 */
namespace EvlaLix
{
    public enum ElementType
	{
		Text,
		Table,
		Image,
		Line,
		Caky,
		Pole,
		Linechart,
		Rectangle
	}
}
