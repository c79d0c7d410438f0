/*
 * Keeps elements in a linked list sorted by descending priority from First to Last. Pop and Peek
 * read the Last node, which holds the lowest priority, in constant time. Add walks backward from
 * Last to place each new element. The predicate-based Contains and Remove scan the list from Last
 * to First.
 */
using System.Collections.Generic;

public class PriorityQueue<T>
{
    private LinkedList<Element> contents;

    public delegate bool Predicate(T elem);
    public delegate void OnRemove(T elem);

    struct Element{
        public T content;
        public float priority;

        public Element(T content, float priority){
            this.content = content;
            this.priority = priority;
        }
    }

    public int Count
    {
        get { return contents.Count; }
    }

    public PriorityQueue()
    {
        contents = new LinkedList<Element>();
    }

    /// <summary>
    /// Steps past every node with a lower priority and inserts after the first node whose priority
    /// is not lower. With priorities 5,3,3, adding 4 stops at 5 and gives 5,4,3,3. Adding 3 instead
    /// stops at the last 3 and goes after it, so among equal priorities the newest element pops
    /// first.
    /// </summary>
    public void Add(T content, float priority)
    {
        LinkedListNode<Element> test = contents.Last;

        while(test != null && test.Value.priority < priority){
            test = test.Previous;
        }

        if (test == null)
        {
            contents.AddFirst(new Element(content, priority));
        }
        else
        {
            contents.AddAfter(test, new Element(content, priority));
        }
    }

    public T Pop()
    {
        if (Count == 0)
            return default(T);

        T result = contents.Last.Value.content;
        contents.RemoveLast();
        return result;
    }

    public T Peek()
    {   
        if (Count == 0)
            return default(T);

        return contents.Last.Value.content;
    }
    public bool Contains(Predicate P)
    {
        for(LinkedListNode<Element> c = contents.Last; c != null; c = c.Previous){
            if (P(c.Value.content))
            {
                return true;
            }
        }
        return false;
    }

    public void Remove(Predicate P, OnRemove O)
    {
        for(LinkedListNode<Element> c = contents.Last, n; c != null;  c = n){
            // Previous is read before any removal so the walk can go on after c is unlinked. O
            // then runs on each removed content.
            n = c.Previous;
            if (P(c.Value.content))
            {
                contents.Remove(c);
                O(c.Value.content);
            }
        }
    }

    public void Remove(Predicate P)
    {
        Remove(P, delegate(T p) { });
    }

    public bool Contains(T elem)
    {
        return Contains(delegate (T p) { return p.Equals(elem); });
    }

    public void Remove(T elem)
    {
        Remove(delegate (T p) { return p.Equals(elem); });
    }
}
