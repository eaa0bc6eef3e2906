/*
 * Yields each integer from 0 up to max minus min minus one exactly once, in shuffled order, then
 * reshuffles. Only the parameterless Next draws from this stack.
 */
using System;
using System.Collections.Generic;

public class RandomNotRepeat : System.Random
{
    private int _min;
    private int _max;
    private Stack<int> list;
    private static Random rnd = new Random();

    public RandomNotRepeat(int minValue, int maxValue)
    {
        _max = maxValue;
        _min = minValue;
        genList();
    }

    protected void genList()
    {
        List<int> listLocal = new List<int>();

        // With min 3 and max 6, this stores 0, 1 and 2. If max does not exceed min, the stack
        // stays empty and Pop throws.
        for (int i = 0; i < _max - _min; i++)
        {
            listLocal.Add(i);
        }
        list = new Stack<int>();
        while (listLocal.Count > 0)
        {
            int nextInt = listLocal[rnd.Next(0, listLocal.Count)];

            list.Push(nextInt);

            listLocal.Remove(nextInt); 
        }
    }

    public override int Next()
    {
        if (list.Count > 0)
        {
            return list.Pop();
        }
        else
        {
            genList();
            return list.Pop();
        }
    }
}
