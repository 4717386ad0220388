/* Stand-in for the helper program that the launcher's ProcessHandle starts when it is not running and kills when the
   launcher quits (named by its lockedExe; the program is not in src/): it waits until it is killed. */
#include <unistd.h>

int main(void)
{
    for (;;) pause();
}
