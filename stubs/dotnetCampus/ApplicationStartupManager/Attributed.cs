// Stand-in for dotnetCampus.ApplicationStartupManager.Attributed: the namespace is imported by the
// compile-time export files; nothing of it is called.
namespace dotnetCampus.ApplicationStartupManager.Attributed
{
}
