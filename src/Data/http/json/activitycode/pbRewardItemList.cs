/*
 * Holds a list of pbRewardItem entries, and the list starts out empty.
 */
using System.Collections.Generic;

public class pbRewardItemList
{
	public pbRewardItemList ()
	{}
	
	
	public List<pbRewardItem> reward_list = new List<pbRewardItem>();
}
