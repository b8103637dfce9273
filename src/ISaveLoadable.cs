/// <summary>
/// Saved state of a persistent object: Persistence creates every object, then calls Load on each,
/// then PostLoad once all have their data.
/// </summary>
public interface ISaveLoadable
{
	void Save(SaveWriter writer);

	void Load(SaveReader reader);

	void PostLoad();
}
