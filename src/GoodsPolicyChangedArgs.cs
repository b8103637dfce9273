public struct GoodsPolicyChangedArgs
{
	public GoodsPolicy Policy;
	public ResourceData Resource;
	/// <summary>
	/// True when the resource was added to the policy list, false when removed.
	/// </summary>
	public bool Added;

	public GoodsPolicyChangedArgs(GoodsPolicy policy, ResourceData resource, bool added)
	{
		Policy = policy;
		Resource = resource;
		Added = added;
	}
}
