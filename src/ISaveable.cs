public interface ISaveable
{
    void Save(ES2Writer writer);
    void Load(ES2Reader reader, int version);
}
