/* Stand-in for SpeedFan, the Windows hardware monitor, on Linux: publishes readings in the
   shared memory SFSharedMemory_ALM, laid out as SpeedfanSharedMem, and exits.
   speedfan TEMPS FANS VOLTS: comma-separated raw integers (temperatures and voltages in
   hundredths, fans in RPM; "" for none; 32 at most each). speedfan alone withdraws them. */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/mman.h>
#include <unistd.h>

#define NAME "/SFSharedMemory_ALM"

#pragma pack(push, 1)
struct shared {
    uint16_t version, flags;
    uint32_t MemSize, handle;
    uint16_t NumTemps, NumFans, NumVolts;
    int32_t temps[32], fans[32], volts[32];
};
#pragma pack(pop)

static uint16_t parse(char *list, int32_t *into)
{
    uint16_t count = 0;
    while (*list && count < 32)
        into[count++] = strtol(list, &list, 10), list += *list == ',';
    return count;
}

int main(int argc, char **argv)
{
    struct shared mem = { .MemSize = sizeof mem };
    if (argc == 1)
        return shm_unlink(NAME), 0;
    if (argc != 4)
        return fputs("usage: speedfan [TEMPS FANS VOLTS]\n", stderr), 2;
    mem.NumTemps = parse(argv[1], mem.temps);
    mem.NumFans = parse(argv[2], mem.fans);
    mem.NumVolts = parse(argv[3], mem.volts);
    int fd = shm_open(NAME, O_CREAT | O_RDWR, 0644);
    return fd < 0 || ftruncate(fd, sizeof mem) || write(fd, &mem, sizeof mem) != sizeof mem;
}
