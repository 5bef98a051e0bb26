/*
 * Deterministic generator: the same seed always replays the same sequence, and each drawn value is
 * logged in RandList until the next Init. SkillRand and HandCardRand are shared statics seeded
 * with 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomMaker 
{
	public RandomMaker()
	{
		mRandList = new List<int>();
		Init(0);
	}

	public RandomMaker(int seed)
	{
		mRandList = new List<int>();
		Init(seed);
	}

	public static RandomMaker SkillRand = new RandomMaker();
	public static RandomMaker HandCardRand = new RandomMaker();

	private int seed;
	private int mLastValue;
	private List<int> mRandList;

	public int GetSeed()
	{
		return seed;
	}

	public void Init(int seed)
	{
		mRandList.Clear();
		this.seed = seed;
		mLastValue = this.seed;
	}

	public void Simulate(int seed, int num)
	{
		Init(seed);
		for (; num > 0; num--)
		{
			Next(100);
		}
	}

	public List<int> RandList
	{
		get { return mRandList; }
	}

	public string GetRandListStr()
	{
		System.Text.StringBuilder str = new System.Text.StringBuilder("[", 1 + 3 * 30);
		foreach (int i in mRandList)
		{
			str.AppendFormat("{0:d},", i);
		}
		if (str.Length > 1) str.Remove(str.Length - 1, 1);
		str.Append(']');
		return str.ToString();
	}

	public int Next(int maxValue)
	{
		// Linear congruential step that keeps bits 16 to 30, so the state stays within 0..32767.
		// From seed 0 the state becomes 38, and Next(100) returns 38.
		mLastValue =(int)((mLastValue * 214013L + 2531011L) >> 16 & 32767);
		int res = mLastValue % maxValue;
		mRandList.Add(res);
		return res;
	}

	public int Next(int minValue, int maxValue)
	{
		return minValue + Next(maxValue - minValue); 
	}
}
