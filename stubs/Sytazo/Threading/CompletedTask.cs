// Stand-in for Sytazo.Threading: a task that has already completed.
using System.Threading.Tasks;

namespace Sytazo.Threading
{
    public static class CompletedTask
    {
        public static Task Value => Task.CompletedTask;
    }
}
