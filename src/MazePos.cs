/*
 * Mutable row/column grid coordinate; Equal compares both fields, while the operators and Copy
 * return new instances and leave their operands unchanged.
 */
using System;

[Serializable]
public class MazePos
{
    public static MazePos zero = new MazePos(0, 0);

    public int m_Row;
    public int m_Col;

    public MazePos(int m_Row, int m_Col)
    {
        this.m_Row = m_Row;
        this.m_Col = m_Col;
    }

    public bool Equal(MazePos target)
    {
        return (m_Row == target.m_Row && m_Col == target.m_Col);
    }

    public MazePos Copy()
    {
        return new MazePos(m_Row, m_Col);
    }

    /// <summary>
    /// Adds component-wise, e.g. (2,3) + (1,-1) gives (3,2).
    /// </summary>
    public static MazePos operator +(MazePos lhs, MazePos rhs)
    {
        return new MazePos(lhs.m_Row + rhs.m_Row, lhs.m_Col + rhs.m_Col);
    }

    public static MazePos operator -(MazePos lhs, MazePos rhs)
    {
        return new MazePos(lhs.m_Row - rhs.m_Row, lhs.m_Col - rhs.m_Col);
    }
}
