public interface IPreloadable
{
    void Preload();
}
