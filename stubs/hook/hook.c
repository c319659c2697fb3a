/*
 * Stand-in for hook.dll, the product's native global shortcut-key hook (not in the repository).
 * The keyboard (CustomKeyboardWindow.RegisterShortcutKey) hands it the callback that takes the
 * virtual-key code of a pressed shortcut key. This stand-in keeps the callback until
 * ReleaseShortcutKeyHook; with no system-wide keyboard hook here it never calls it.
 * BririviaKeyboard.csproj builds it with gcc off Windows into libhook.so beside the exe.
 */
typedef void (*ShortcutKeyCallback)(int vk);

static ShortcutKeyCallback s_keyCallback;

int SetShortcutKeyHook(ShortcutKeyCallback keyCallback, unsigned char extendedKey)
{
    (void)extendedKey;
    if (keyCallback == 0 || s_keyCallback != 0)
    {
        return 0;
    }
    s_keyCallback = keyCallback;
    return 1;
}

int ReleaseShortcutKeyHook(void)
{
    if (s_keyCallback == 0)
    {
        return 0;
    }
    s_keyCallback = 0;
    return 1;
}
