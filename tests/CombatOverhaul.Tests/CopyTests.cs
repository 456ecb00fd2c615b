/*
 * Checks the Copy extension on an object graph that holds a self-cycle, a two-dimensional array,
 * an empty array and one array referenced by two fields.
 */
using CombatOverhaul.System;

public class CopyTests
{
    private class Node
    {
        public Node Next;
        public Node[,] Grid;
        public object[] Empty;
        public int[] Shared, AlsoShared;
    }

    [Fact]
    public void CopyKeepsArraysSharedReferencesAndCyclesInShape()
    {
        Node node = new Node { Empty = new object[0], Shared = new[] { 1, 2 } };
        node.Next = node;
        node.AlsoShared = node.Shared;
        node.Grid = new Node[,] { { node, null }, { null, new Node() } };

        // The copy must rebuild the whole graph: references to node point at copy, and the shared
        // array is copied once.
        Node copy = node.Copy();

        Assert.NotSame(node, copy);
        Assert.Same(copy, copy.Next);
        Assert.Same(copy, copy.Grid[0, 0]);
        Assert.NotSame(node.Grid[1, 1], copy.Grid[1, 1]);
        Assert.Null(copy.Grid[1, 0]);
        Assert.Same(copy.Shared, copy.AlsoShared);
        Assert.NotSame(node.Shared, copy.Shared);
        Assert.Equal(new[] { 1, 2 }, copy.Shared);
        Assert.Empty(copy.Empty);
    }
}
