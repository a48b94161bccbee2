/* Stand-in for the phone's aygshell.dll sound calls: there is no speaker, so playing takes the
 * sound's length and stopping has nothing to do. */
#include <stdint.h>
#include <unistd.h>

unsigned wav_ms(const char *file);

uint32_t SndPlaySync(const char *file, uint32_t flags)
{
	usleep((file ? wav_ms(file) : 0) * 1000);
	return 0;
}

uint32_t SndStop(int32_t scope, void *sound)
{
	return 0;
}
