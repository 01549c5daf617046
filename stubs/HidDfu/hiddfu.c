/* Test stand-in for the vendor's HidDfu.dll (built as libHidDfu.so): simulates one USB intercom unit (HID/DFU modes, firmware upgrade, PS keys); reads HIDDFU_MODEL, HIDDFU_DATA and HIDDFU_FAIL on every call. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define VID       0x0A12
#define MAX_KEYS  64
#define MAX_WORDS 14
#define RESP_LEN  32

/* Error codes (0 = success) */
enum { E_NODEV = -1, E_NOCONN = -2, E_MODE = -3, E_CMD = -4, E_FILE = -5, E_REQ = -6,
       E_WRITE = -7, E_NORESP = -8, E_ARG = -9, E_FULL = -10, E_UPGRADE = -20 };

typedef struct { const char *name; int chips; uint16_t hid[2], dfu[2]; } model_t;
static const model_t models[] = {
    { "SB6X",  2, { 0xFFFD, 0xFFFE }, { 0xFFFA, 0xFFFB } },
    { "ONE",   1, { 0xFFF9, 0      }, { 0xFFF8, 0      } },
    { "SB6XR", 2, { 0xFFF2, 0xFFF3 }, { 0xFFF0, 0xFFF1 } },
    { "SX1",   2, { 0xFFEE, 0xFFEF }, { 0xFFEC, 0xFFED } },
};

typedef struct { int used; uint16_t id; uint8_t n; uint16_t w[MAX_WORDS]; } pskey_t;

static struct {
    int loaded;                     /* env values below are cached */
    char model_env[64], data_env[4096];
    const model_t *model;           /* NULL = no unit present */
    int dfu[2];                     /* per chip: 0 = HID mode, 1 = DFU mode */
    int conn, conn_dfu;             /* connected chip (-1 = none) and its mode */
    uint8_t resp[RESP_LEN];
    int resp_ready;
    int upgrading, progress;
    pskey_t keys[2][MAX_KEYS];
} st = { .conn = -1 };

static char last_error[256] = "";

static int fail(int code, const char *msg)
{
    snprintf(last_error, sizeof last_error, "%s", msg);
    return code;
}

static const char *env(const char *name)
{
    const char *v = getenv(name);
    return v ? v : "";
}

/* True when `word` appears in the comma-separated HIDDFU_FAIL list. */
static int fail_set(const char *word)
{
    const char *p = env("HIDDFU_FAIL");
    size_t n = strlen(word);
    while (*p) {
        while (*p == ' ' || *p == ',') p++;
        size_t len = strcspn(p, ",");
        while (len && p[len - 1] == ' ') len--;
        if (len == n && strncmp(p, word, n) == 0) return 1;
        p += strcspn(p, ",");
    }
    return 0;
}

static pskey_t *find_key(int chip, uint16_t id, int create)
{
    pskey_t *free_slot = NULL;
    for (int i = 0; i < MAX_KEYS; i++) {
        pskey_t *k = &st.keys[chip][i];
        if (k->used && k->id == id) return k;
        if (!k->used && !free_slot) free_slot = k;
    }
    if (!create || !free_slot) return NULL;
    memset(free_slot, 0, sizeof *free_slot);
    free_slot->used = 1;
    free_slot->id = id;
    return free_slot;
}

/* Data file: "<A|B> <key> <word>..." per line, decimal; '#' lines and blank lines ignored. */
static void load_keys(const char *path)
{
    FILE *f = *path ? fopen(path, "r") : NULL;
    char line[1024];
    if (!f) return;
    while (fgets(line, sizeof line, f)) {
        char *tok = strtok(line, " \t\r\n");
        if (!tok || tok[0] == '#' || (strcmp(tok, "A") && strcmp(tok, "B"))) continue;
        int chip = tok[0] - 'A';
        if (!(tok = strtok(NULL, " \t\r\n"))) continue;
        pskey_t *k = find_key(chip, (uint16_t)strtoul(tok, NULL, 10), 1);
        if (!k) continue;
        k->n = 0;
        while ((tok = strtok(NULL, " \t\r\n")) && k->n < MAX_WORDS)
            k->w[k->n++] = (uint16_t)strtoul(tok, NULL, 10);
    }
    fclose(f);
}

/* Called first in every entry point: resets the unit when HIDDFU_MODEL or HIDDFU_DATA changed. */
static void sync_env(void)
{
    const char *m = env("HIDDFU_MODEL"), *d = env("HIDDFU_DATA");
    if (st.loaded && !strcmp(m, st.model_env) && !strcmp(d, st.data_env)) return;
    memset(&st, 0, sizeof st);
    st.loaded = 1;
    st.conn = -1;
    snprintf(st.model_env, sizeof st.model_env, "%s", m);
    snprintf(st.data_env, sizeof st.data_env, "%s", d);
    for (size_t i = 0; i < sizeof models / sizeof models[0]; i++)
        if (!strcmp(m, models[i].name)) st.model = &models[i];
    load_keys(d);
}

int hidDfuGetVersion(uint8_t *major, uint8_t *minor, uint8_t *release, uint8_t *build)
{
    sync_env();
    if (!major || !minor || !release || !build) return fail(E_ARG, "invalid argument");
    *major = 1; *minor = 0; *release = 0; *build = 0;
    return 0;
}

int hidDfuConnect(uint16_t vid, uint16_t pid, uint16_t usage, uint16_t usagePage)
{
    (void)usage; (void)usagePage;
    sync_env();
    if (st.model && vid == VID)
        for (int c = 0; c < st.model->chips; c++)
            if (pid == (st.dfu[c] ? st.model->dfu[c] : st.model->hid[c])) {
                st.conn = c;
                st.conn_dfu = st.dfu[c];
                return 0;
            }
    return fail(E_NODEV, "device not found");
}

int hidDfuDisconnect(void)
{
    sync_env();
    st.conn = -1;
    return 0;
}

int hidDfuSendCommand(const char *data, uint32_t length)
{
    (void)length;
    sync_env();
    if (st.conn < 0) return fail(E_NOCONN, "not connected");
    if (st.conn_dfu) return fail(E_MODE, "device is not in HID mode");
    if (!data || strncmp(data, "100000002", 9)) return fail(E_CMD, "unknown command");
    st.dfu[st.conn] = 1;            /* chip re-enumerates in DFU mode */
    st.conn = -1;
    return 0;
}

int hidDfuReceiveData(char *data, uint32_t length)
{
    sync_env();
    if (data && length) data[0] = '\0';
    return 0;
}

int hidDfuResetDevice(void)
{
    sync_env();
    if (st.conn < 0) return fail(E_NOCONN, "not connected");
    st.dfu[st.conn] = 0;            /* chip re-enumerates in HID mode */
    st.conn = -1;
    return 0;
}

int hidDfuUpgrade(const uint16_t *fileName)
{
    char path[4096];
    size_t n = 0;
    struct stat sb;
    sync_env();
    if (st.conn < 0) return fail(E_NOCONN, "not connected");
    if (!st.conn_dfu) return fail(E_MODE, "device is not in DFU mode");
    if (!fileName) return fail(E_ARG, "invalid argument");
    /* UTF-16 -> UTF-8, '\' -> '/' */
    for (const uint16_t *p = fileName; *p; p++) {
        uint32_t c = *p;
        if (c >= 0xD800 && c < 0xDC00 && p[1] >= 0xDC00 && p[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++p - 0xDC00);
        if (n + 5 > sizeof path) return fail(E_FILE, "upgrade file path too long");
        if (c == '\\') path[n++] = '/';
        else if (c < 0x80) path[n++] = (char)c;
        else if (c < 0x800) { path[n++] = (char)(0xC0 | c >> 6); path[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { path[n++] = (char)(0xE0 | c >> 12); path[n++] = (char)(0x80 | (c >> 6 & 0x3F));
                                path[n++] = (char)(0x80 | (c & 0x3F)); }
        else { path[n++] = (char)(0xF0 | c >> 18); path[n++] = (char)(0x80 | (c >> 12 & 0x3F));
               path[n++] = (char)(0x80 | (c >> 6 & 0x3F)); path[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    path[n] = '\0';
    if (stat(path, &sb) || !S_ISREG(sb.st_mode) || sb.st_size <= 0)
        return fail(E_FILE, "upgrade file missing or empty");
    st.upgrading = 1;
    st.progress = 0;
    return 0;
}

int hidDfuGetProgress(void)
{
    sync_env();
    if (st.upgrading) {
        st.progress = st.progress + 25 > 100 ? 100 : st.progress + 25;
        if (st.progress == 100) st.upgrading = 0;
    }
    return st.progress;
}

int hidDfuGetResult(void)
{
    sync_env();
    if (st.upgrading || st.progress < 100) return fail(E_UPGRADE, "upgrade not completed");
    if (fail_set("upgrade")) return fail(E_UPGRADE, "upgrade failed");
    return 0;
}

void hidDfuGetLastError(int len, uint16_t *str)
{
    int i = 0;
    sync_env();
    if (!str || len <= 0) return;
    for (; i < len - 1 && last_error[i]; i++) str[i] = (uint8_t)last_error[i];
    str[i] = 0;
}

int hidDfuSendExtendRequest(const uint8_t *data, uint32_t length)
{
    sync_env();
    if (st.conn < 0) return fail(E_NOCONN, "not connected");
    if (st.conn_dfu) return fail(E_MODE, "device is not in HID mode");
    if (!data || length < 3) return fail(E_REQ, "invalid extend request");
    uint16_t id = (uint16_t)(data[1] << 8 | data[2]);
    if (data[0] == 0x03) {          /* read: {0x03, keyHi, keyLo} */
        pskey_t *k = find_key(st.conn, id, 0);
        memset(st.resp, 0, sizeof st.resp);
        st.resp[0] = 0x03; st.resp[1] = data[1]; st.resp[2] = data[2];
        st.resp[3] = k ? k->n : 0;
        for (int i = 0; k && i < k->n; i++) {
            st.resp[4 + 2 * i] = (uint8_t)(k->w[i] >> 8);
            st.resp[5 + 2 * i] = (uint8_t)k->w[i];
        }
        st.resp_ready = 1;
        return 0;
    }
    if (data[0] == 0x04) {          /* write: {0x04, keyHi, keyLo, n, words...} */
        if (length < 4 || data[3] > MAX_WORDS || length < 4u + 2u * data[3])
            return fail(E_REQ, "invalid extend request");
        if (fail_set("write")) return fail(E_WRITE, "PS key write refused");
        pskey_t *k = find_key(st.conn, id, 1);
        if (!k) return fail(E_FULL, "PS key table full");
        k->n = data[3];
        for (int i = 0; i < k->n; i++) k->w[i] = (uint16_t)(data[4 + 2 * i] << 8 | data[5 + 2 * i]);
        return 0;
    }
    return fail(E_REQ, "invalid extend request");
}

int hidDfuReadExtendResponse(uint8_t *data)
{
    sync_env();
    if (!st.resp_ready) return fail(E_NORESP, "no response pending");
    if (!data) return fail(E_ARG, "invalid argument");
    memcpy(data, st.resp, RESP_LEN);
    st.resp_ready = 0;
    return 0;
}
