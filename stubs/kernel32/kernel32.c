/*
 * Stand-in for the three kernel32.dll functions that src/BririviaGame/TitanOne.device.cs calls,
 * for Mono off Windows: BririviaGame.exe.config maps kernel32.dll to this libkernel32.so.
 * LoadLibrary opens a library by path; for "dir/name.dll" that does not exist it opens
 * "dir/libname.so", the name that Mono uses for a native library beside an assembly.
 * Built with gcc by BririviaGame.csproj when not on Windows.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
    void *handle = dlopen(path, RTLD_NOW);
    size_t length = strlen(path);
    if (handle == NULL && length > 4 && strcmp(path + length - 4, ".dll") == 0) {
        const char *slash = strrchr(path, '/');
        int directory = slash ? (int)(slash - path + 1) : 0;
        char so_path[4096];
        snprintf(so_path, sizeof so_path, "%.*slib%.*s.so", directory, path,
                 (int)(length - 4 - directory), path + directory);
        handle = dlopen(so_path, RTLD_NOW);
    }
    return handle;
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
