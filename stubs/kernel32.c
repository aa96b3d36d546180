/* 替身：代替 Windows 的 kernel32 里读硬盘序列号的三个调用，不是真的硬盘。
   只有 \\.\PhysicalDrive0，且只在设了环境变量 DISK_SERIAL 时存在，序列号就是它的值。
   构建: gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

void *CreateFile(const char16_t *name, unsigned access, unsigned share, void *security,
                 unsigned mode, unsigned flags, void *template)
{
    const char16_t *p = u"\\\\.\\PhysicalDrive0";
    if (!getenv("DISK_SERIAL")) return (void *)-1;
    while (*p && *p == *name) p++, name++;
    return *p || *name ? (void *)-1 : (void *)1;
}

/* IOCTL_STORAGE_QUERY_PROPERTY: STORAGE_DEVICE_DESCRIPTOR，序列号放在第36字节起 */
int DeviceIoControl(void *handle, unsigned code, void *in, int inSize, uint8_t *out, int outSize,
                    int *returned, void *overlapped)
{
    const char *serial = getenv("DISK_SERIAL");
    int size = serial ? 37 + (int)strlen(serial) : 0;
    if (handle != (void *)1 || code != 0x2D1400 || !serial || size > outSize) return 0;
    memset(out, 0, size);
    *(uint32_t *)(out + 4) = size;
    *(uint32_t *)(out + 24) = 36;
    memcpy(out + 36, serial, size - 37);
    *returned = size;
    return 1;
}

int CloseHandle(void *handle) { return 1; }
