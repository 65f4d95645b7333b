/*
 * Stand-in for the USB token's Windows side: the advapi32 CryptoAPI calls of SmartCardLib's
 * NativeMethods and the winscard PC/SC calls of CardNative, built as one shared library installed
 * under the names advapi32.dll and winscard.dll on LD_LIBRARY_PATH (Mono resolves DllImport by
 * that file name). The token itself is SoftHSM2: the readers are its PKCS#11 slot descriptions.
 * Key containers are files in $TOKEN_DIR (one per container, naming its reader); their RSA keys are
 * written where Mono's RSACryptoServiceProvider finds them (.mono/keypairs in $XDG_CONFIG_HOME or ~/.config). A
 * certificate set on a container also goes into the user's My store with its private key, as
 * Windows' certificate propagation does. Errors are Win32 codes, through errno (GetLastWin32Error).
 */
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include <openssl/evp.h>
#include <openssl/md5.h>
#include <openssl/rand.h>
#include <openssl/rsa.h>
#include <openssl/bn.h>
#include <openssl/x509.h>

typedef int BOOL;
typedef uint32_t DWORD;

#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define NTE_BAD_KEY 0x80090003u
#define NTE_NO_KEY 0x8009000Du
#define NTE_EXISTS 0x8009000Fu
#define NTE_BAD_KEYSET 0x80090016u
#define NTE_BAD_TYPE 0x8009000Au
#define SCARD_E_UNKNOWN_READER 0x80100009u
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002Eu
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008u

#define CRYPT_FIRST 1
#define CRYPT_NEWKEYSET 0x8
#define CRYPT_DELETEKEYSET 0x10
#define CRYPT_VERIFYCONTEXT 0xF0000000u
#define PP_ENUMCONTAINERS 2
#define PP_CONTAINER 6
#define PP_UI_PROMPT 21
#define KP_CERTIFICATE 26

typedef struct {
    char reader[128];
    char container[128];
    char **names;
    int count, next;
} Provider;

typedef struct {
    Provider *prov;
    DWORD keySpec;
} Key;

static BOOL fail(unsigned int code) { errno = (int)code; return 0; }

/* ---------- the token's readers: SoftHSM2 slots with a token ---------- */

typedef unsigned long CK_ULONG;
typedef struct { unsigned char slotDescription[64]; unsigned char manufacturerID[32]; CK_ULONG flags; unsigned char hw[2], fw[2]; } CK_SLOT_INFO;
typedef struct { unsigned char text[96]; CK_ULONG flags; CK_ULONG rest[24]; } CK_TOKEN_INFO;
#define CKF_TOKEN_INITIALIZED 0x400

static int list_readers(char readers[][65], int max)
{
    const char *path = getenv("TOKEN_PKCS11_LIBRARY");
    void *lib = dlopen(path ? path : "/usr/lib/softhsm/libsofthsm2.so", RTLD_NOW);
    if (!lib)
        return -1;
    CK_ULONG (*init)(void *) = dlsym(lib, "C_Initialize");
    CK_ULONG (*fini)(void *) = dlsym(lib, "C_Finalize");
    CK_ULONG (*slots)(unsigned char, CK_ULONG *, CK_ULONG *) = dlsym(lib, "C_GetSlotList");
    CK_ULONG (*info)(CK_ULONG, CK_SLOT_INFO *) = dlsym(lib, "C_GetSlotInfo");
    CK_ULONG (*tokenInfo)(CK_ULONG, CK_TOKEN_INFO *) = dlsym(lib, "C_GetTokenInfo");
    CK_ULONG rv = init(NULL);
    int initialized = rv == 0; /* 0x191: already initialized by the program's own PKCS#11 use */
    CK_ULONG ids[32], n = 32;
    int count = 0;
    if (slots(1, ids, &n) == 0)
        for (CK_ULONG i = 0; i < n && count < max; i++) {
            CK_SLOT_INFO si;
            CK_TOKEN_INFO ti;
            /* a reader is a slot with an initialised token in it */
            if (info(ids[i], &si) != 0 || tokenInfo(ids[i], &ti) != 0 || !(ti.flags & CKF_TOKEN_INITIALIZED))
                continue;
            memcpy(readers[count], si.slotDescription, 64);
            readers[count][64] = 0;
            for (int k = 63; k >= 0 && readers[count][k] == ' '; k--)
                readers[count][k] = 0;
            count++;
        }
    if (initialized)
        fini(NULL);
    dlclose(lib);
    return count;
}

static int reader_exists(const char *reader)
{
    char readers[32][65];
    int n = list_readers(readers, 32);
    for (int i = 0; i < n; i++)
        if (strcmp(readers[i], reader) == 0)
            return 1;
    return 0;
}

/* ---------- files ---------- */

/* Mono keeps its stores under the application-data folder: $XDG_CONFIG_HOME or ~/.config. */
static const char *config_dir(void)
{
    static char dir[512];
    const char *xdg = getenv("XDG_CONFIG_HOME");
    if (xdg && *xdg)
        snprintf(dir, sizeof dir, "%s", xdg);
    else
        snprintf(dir, sizeof dir, "%s/.config", getenv("HOME"));
    return dir;
}

static void mkdirs(const char *path)
{
    char buf[1024];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(buf, 0700); *p = '/'; }
    mkdir(buf, 0700);
}

static const char *token_dir(void)
{
    static char dir[512];
    const char *env = getenv("TOKEN_DIR");
    if (env)
        snprintf(dir, sizeof dir, "%s", env);
    else
        snprintf(dir, sizeof dir, "%s/.mono/token", config_dir());
    mkdirs(dir);
    return dir;
}

static void container_path(char *out, size_t size, const char *container, const char *ext)
{
    snprintf(out, size, "%s/%s.%s", token_dir(), container, ext);
}

static int read_file(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "rb");
    if (!f)
        return -1;
    int n = (int)fread(buf, 1, size - 1, f);
    fclose(f);
    buf[n < 0 ? 0 : n] = 0;
    return n;
}

static int write_file(const char *path, const void *data, size_t size)
{
    FILE *f = fopen(path, "wb");
    if (!f)
        return -1;
    fwrite(data, 1, size, f);
    fclose(f);
    chmod(path, 0600);
    return 0;
}

/* Mono's key file for new CspParameters(1, provider, name): [1][Guid(MD5(name))][-1].xml */
static void mono_key_path(char *out, size_t size, const char *name, char *guid)
{
    unsigned char d[16];
    MD5((const unsigned char *)name, strlen(name), d);
    sprintf(guid, "%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x",
            d[3], d[2], d[1], d[0], d[5], d[4], d[7], d[6], d[8], d[9], d[10], d[11], d[12], d[13], d[14], d[15]);
    char dir[512];
    snprintf(dir, sizeof dir, "%s/.mono/keypairs", config_dir());
    mkdirs(dir);
    snprintf(out, size, "%s/[1][%s][-1].xml", dir, guid);
}

static void b64(char *out, const unsigned char *data, int len) { EVP_EncodeBlock((unsigned char *)out, data, len); }

static int write_mono_key(const char *name, RSA *rsa)
{
    const BIGNUM *n, *e, *d, *p, *q, *dp, *dq, *qi;
    RSA_get0_key(rsa, &n, &e, &d);
    RSA_get0_factors(rsa, &p, &q);
    RSA_get0_crt_params(rsa, &dp, &dq, &qi);
    int len = RSA_size(rsa), half = len / 2;
    const BIGNUM *parts[] = { n, e, p, q, dp, dq, qi, d };
    const int sizes[] = { len, 0, half, half, half, half, half, len };
    const char *tags[] = { "Modulus", "Exponent", "P", "Q", "DP", "DQ", "InverseQ", "D" };
    char guid[40], path[1024], xml[8192], part[1400];
    unsigned char bin[520];
    mono_key_path(path, sizeof path, name, guid);
    int pos = sprintf(xml, "<KeyPair>\n\t<Properties>\n\t\t<Provider Type=\"1\" />\n\t\t<Container Name=\"%s\" />\n\t</Properties>\n\t<KeyValue>\n\t\t<RSAKeyValue>", guid);
    for (int i = 0; i < 8; i++) {
        int blen = sizes[i] ? BN_bn2binpad(parts[i], bin, sizes[i]) : BN_bn2bin(parts[i], bin);
        b64(part, bin, blen);
        pos += sprintf(xml + pos, "<%s>%s</%s>", tags[i], part, tags[i]);
    }
    pos += sprintf(xml + pos, "</RSAKeyValue>\n\t</KeyValue>\n</KeyPair>\n");
    return write_file(path, xml, pos);
}

/* The container's key, read back from its Mono key file. */
static RSA *read_mono_key(const char *name)
{
    char guid[40], path[1024], xml[8192];
    mono_key_path(path, sizeof path, name, guid);
    if (read_file(path, xml, sizeof xml) <= 0)
        return NULL;
    const char *tags[] = { "Modulus", "Exponent", "D", "P", "Q", "DP", "DQ", "InverseQ" };
    BIGNUM *v[8];
    for (int i = 0; i < 8; i++) {
        char open[32], *s, *end;
        sprintf(open, "<%s>", tags[i]);
        s = strstr(xml, open);
        if (!s)
            return NULL;
        s += strlen(open);
        end = strchr(s, '<');
        unsigned char bin[1100];
        int blen = EVP_DecodeBlock(bin, (unsigned char *)s, (int)(end - s));
        while (end > s && end[-1] == '=') { end--; blen--; }
        v[i] = BN_bin2bn(bin, blen, NULL);
    }
    RSA *rsa = RSA_new();
    RSA_set0_key(rsa, v[0], v[1], v[2]);
    RSA_set0_factors(rsa, v[3], v[4]);
    RSA_set0_crt_params(rsa, v[5], v[6], v[7]);
    return rsa;
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* a card lists its containers in an order of its own: here by name */
static int load_containers(Provider *prov)
{
    DIR *dir = opendir(token_dir());
    struct dirent *entry;
    prov->count = 0;
    prov->names = NULL;
    if (!dir)
        return 0;
    while ((entry = readdir(dir)) != NULL) {
        size_t len = strlen(entry->d_name);
        if (len < 8 || strcmp(entry->d_name + len - 7, ".reader") != 0)
            continue;
        char path[1024], reader[256], name[256];
        snprintf(name, sizeof name, "%.*s", (int)(len - 7), entry->d_name);
        container_path(path, sizeof path, name, "reader");
        if (read_file(path, reader, sizeof reader) < 0 || strcmp(reader, prov->reader) != 0)
            continue;
        prov->names = realloc(prov->names, sizeof(char *) * (prov->count + 1));
        prov->names[prov->count++] = strdup(name);
    }
    closedir(dir);
    qsort(prov->names, prov->count, sizeof(char *), by_name);
    return prov->count;
}

/* The user's My store: Mono names a certificate's key by the uppercase hex hash of its TBSCertificate,
 * with the certificate's own signature hash. Gives that name and the store file's path. */
static void my_store_entry(X509 *x, char hex[129], char *storePath, size_t size)
{
    unsigned char *tbs = NULL, md[64];
    unsigned int mdLen;
    int tbsLen = i2d_re_X509_tbs(x, &tbs);
    int nid = X509_get_signature_nid(x);
    EVP_Digest(tbs, tbsLen, md, &mdLen, EVP_get_digestbynid(nid == NID_sha1WithRSAEncryption ? NID_sha1 : nid == NID_sha512WithRSAEncryption ? NID_sha512 : nid == NID_sha384WithRSAEncryption ? NID_sha384 : NID_sha256), NULL);
    for (unsigned int i = 0; i < mdLen; i++)
        sprintf(hex + 2 * i, "%02X", md[i]);
    OPENSSL_free(tbs);
    char store[512];
    snprintf(store, sizeof store, "%s/.mono/certs/My", config_dir());
    mkdirs(store);
    snprintf(storePath, size, "%s/%s.cer", store, hex);
}

/* ---------- advapi32 ---------- */

BOOL CryptAcquireContextA(uintptr_t *phProv, const char *pszContainer, const char *pszProvider, DWORD dwProvType, DWORD dwFlags)
{
    if (dwProvType != 1)
        return fail(NTE_BAD_TYPE);
    Provider *prov = calloc(1, sizeof(Provider));
    const char *name = pszContainer ? pszContainer : "";
    if (strncmp(name, "\\\\.\\", 4) == 0) {
        const char *end = strchr(name + 4, '\\');
        size_t len = end ? (size_t)(end - name - 4) : strlen(name + 4);
        snprintf(prov->reader, sizeof prov->reader, "%.*s", (int)len, name + 4);
        snprintf(prov->container, sizeof prov->container, "%s", end ? end + 1 : "");
        if (!reader_exists(prov->reader)) {
            free(prov);
            return fail(SCARD_E_UNKNOWN_READER);
        }
    } else {
        snprintf(prov->container, sizeof prov->container, "%s", name);
    }

    char path[1024];
    if (dwFlags & CRYPT_NEWKEYSET) {
        if (!prov->container[0]) {
            unsigned char r[8];
            RAND_bytes(r, sizeof r);
            snprintf(prov->container, sizeof prov->container, "CAPI-%02X%02X%02X%02X-%02X%02X%02X%02X", r[0], r[1], r[2], r[3], r[4], r[5], r[6], r[7]);
        }
        container_path(path, sizeof path, prov->container, "reader");
        if (access(path, F_OK) == 0) {
            free(prov);
            return fail(NTE_EXISTS);
        }
        write_file(path, prov->reader, strlen(prov->reader));
    } else if (prov->container[0] && !(dwFlags & CRYPT_VERIFYCONTEXT)) {
        char reader[256];
        container_path(path, sizeof path, prov->container, "reader");
        if (read_file(path, reader, sizeof reader) < 0 || (prov->reader[0] && strcmp(reader, prov->reader) != 0)) {
            free(prov);
            return fail(NTE_BAD_KEYSET);
        }
        snprintf(prov->reader, sizeof prov->reader, "%s", reader);
        if (dwFlags & CRYPT_DELETEKEYSET) {
            char guid[40], cert[8192];
            int certLen;
            container_path(path, sizeof path, prov->container, "cer");
            if ((certLen = read_file(path, cert, sizeof cert)) > 0) {
                /* the certificate and its key leave the user's store too */
                const unsigned char *p = (const unsigned char *)cert;
                X509 *x = d2i_X509(NULL, &p, certLen);
                char hex[129], keyPath[1024], storePath[1024];
                my_store_entry(x, hex, storePath, sizeof storePath);
                mono_key_path(keyPath, sizeof keyPath, hex, guid);
                unlink(keyPath);
                unlink(storePath);
                X509_free(x);
                unlink(path);
            }
            char keyPath[1024];
            mono_key_path(keyPath, sizeof keyPath, prov->container, guid);
            unlink(keyPath);
            container_path(path, sizeof path, prov->container, "reader");
            unlink(path);
            container_path(path, sizeof path, prov->container, "spec");
            unlink(path);
            free(prov);
            *phProv = 0;
            return 1;
        }
    }
    *phProv = (uintptr_t)prov;
    return 1;
}

BOOL CryptAcquireContext(uintptr_t *phProv, const char *c, const char *p, DWORD t, DWORD f) { return CryptAcquireContextA(phProv, c, p, t, f); }

BOOL CryptGetProvParam(uintptr_t hProv, DWORD dwParam, char *pbData, DWORD *pdwDataLen, DWORD dwFlags)
{
    Provider *prov = (Provider *)hProv;
    if (!prov || !pdwDataLen)
        return fail(ERROR_INVALID_PARAMETER);
    const char *value;
    if (dwParam == PP_CONTAINER) {
        value = prov->container;
    } else if (dwParam == PP_ENUMCONTAINERS) {
        if (dwFlags & CRYPT_FIRST) {
            load_containers(prov);
            prov->next = 0;
        }
        if (!pbData) {
            DWORD longest = 1;
            for (int i = 0; i < prov->count; i++)
                if (strlen(prov->names[i]) + 1 > longest)
                    longest = (DWORD)strlen(prov->names[i]) + 1;
            *pdwDataLen = longest;
            return 1;
        }
        if (prov->next >= prov->count)
            return fail(ERROR_NO_MORE_ITEMS);
        value = prov->names[prov->next++];
    } else {
        return fail(ERROR_INVALID_PARAMETER);
    }
    DWORD needed = (DWORD)strlen(value) + 1;
    if (pbData && *pdwDataLen < needed) {
        *pdwDataLen = needed;
        return fail(ERROR_MORE_DATA);
    }
    if (pbData)
        memcpy(pbData, value, needed);
    *pdwDataLen = needed;
    return 1;
}

BOOL CryptSetProvParam(uintptr_t hProv, DWORD dwParam, const void *pbData, DWORD dwFlags)
{
    if (!hProv)
        return fail(ERROR_INVALID_PARAMETER);
    return dwParam == PP_UI_PROMPT ? 1 : fail(ERROR_INVALID_PARAMETER);
}

/* Mono pads D to the modulus' length, and P, Q, DP, DQ and InverseQ to half of it, when it exports a key;
 * its BoringSSL-backed certificate refuses such a non-minimal DER integer and drops the private key.
 * The token makes only keys whose parts fill those lengths. */
static int fills_mono_padding(RSA *rsa)
{
    const BIGNUM *d, *dp, *dq, *qi;
    int len = RSA_size(rsa);
    RSA_get0_key(rsa, NULL, NULL, &d);
    RSA_get0_crt_params(rsa, &dp, &dq, &qi);
    return BN_num_bytes(d) == len && BN_num_bytes(dp) == len / 2 && BN_num_bytes(dq) == len / 2 && BN_num_bytes(qi) == len / 2;
}

BOOL CryptGenKey(uintptr_t hProv, DWORD algid, DWORD dwFlags, uintptr_t *phKey)
{
    Provider *prov = (Provider *)hProv;
    if (!prov || !prov->container[0])
        return fail(NTE_BAD_KEYSET);
    int bits = dwFlags >> 16 ? (int)(dwFlags >> 16) : 2048;
    RSA *rsa = RSA_new();
    BIGNUM *e = BN_new();
    BN_set_word(e, 65537);
    int made;
    while ((made = RSA_generate_key_ex(rsa, bits, e, NULL)) && !fills_mono_padding(rsa))
        ;
    if (!made || write_mono_key(prov->container, rsa) != 0) {
        RSA_free(rsa);
        BN_free(e);
        return fail(NTE_BAD_KEY);
    }
    RSA_free(rsa);
    BN_free(e);
    char path[1024], spec[16];
    container_path(path, sizeof path, prov->container, "spec");
    snprintf(spec, sizeof spec, "%u", algid);
    write_file(path, spec, strlen(spec));
    Key *key = calloc(1, sizeof(Key));
    key->prov = prov;
    key->keySpec = algid;
    *phKey = (uintptr_t)key;
    return 1;
}

BOOL CryptGetUserKey(uintptr_t hProv, DWORD dwKeySpec, uintptr_t *phUserKey)
{
    Provider *prov = (Provider *)hProv;
    char path[1024], spec[16];
    if (!prov)
        return fail(ERROR_INVALID_PARAMETER);
    container_path(path, sizeof path, prov->container, "spec");
    if (read_file(path, spec, sizeof spec) <= 0 || (DWORD)strtoul(spec, NULL, 10) != dwKeySpec)
        return fail(NTE_NO_KEY);
    Key *key = calloc(1, sizeof(Key));
    key->prov = prov;
    key->keySpec = dwKeySpec;
    *phUserKey = (uintptr_t)key;
    return 1;
}

BOOL CryptSetKeyParam(uintptr_t hKey, DWORD dwParam, const unsigned char *pbData, DWORD dwFlags)
{
    Key *key = (Key *)hKey;
    if (!key || dwParam != KP_CERTIFICATE || !pbData)
        return fail(ERROR_INVALID_PARAMETER);
    /* the DER length of the certificate */
    long length = pbData[1] < 0x80 ? pbData[1] + 2 : 0;
    for (int i = 0; pbData[1] >= 0x80 && i < (pbData[1] & 0x7F); i++)
        length = (length << 8) | pbData[2 + i];
    if (pbData[1] >= 0x80)
        length += 2 + (pbData[1] & 0x7F);
    const unsigned char *p = pbData;
    X509 *x = d2i_X509(NULL, &p, length);
    RSA *rsa = read_mono_key(key->prov->container);
    if (!x || !rsa) {
        X509_free(x);
        RSA_free(rsa);
        return fail(NTE_BAD_KEY);
    }
    EVP_PKEY *pub = X509_get0_pubkey(x);
    const BIGNUM *certN = NULL, *keyN = NULL;
    if (EVP_PKEY_base_id(pub) == EVP_PKEY_RSA)
        RSA_get0_key(EVP_PKEY_get0_RSA(pub), &certN, NULL, NULL);
    RSA_get0_key(rsa, &keyN, NULL, NULL);
    if (!certN || BN_cmp(certN, keyN) != 0) {
        X509_free(x);
        RSA_free(rsa);
        return fail(NTE_BAD_KEY);
    }
    char path[1024];
    container_path(path, sizeof path, key->prov->container, "cer");
    write_file(path, pbData, length);

    /* into the user's My store with its private key */
    char hex[129], storePath[1024];
    my_store_entry(x, hex, storePath, sizeof storePath);
    write_mono_key(hex, rsa);
    write_file(storePath, pbData, length);
    X509_free(x);
    RSA_free(rsa);
    return 1;
}

BOOL CryptDestroyKey(uintptr_t hKey)
{
    if (!hKey)
        return fail(ERROR_INVALID_PARAMETER);
    free((Key *)hKey);
    return 1;
}

BOOL CryptReleaseContext(uintptr_t hProv, DWORD dwFlags)
{
    Provider *prov = (Provider *)hProv;
    if (!prov)
        return fail(ERROR_INVALID_PARAMETER);
    for (int i = 0; i < prov->count; i++)
        free(prov->names[i]);
    free(prov->names);
    free(prov);
    return 1;
}

/* ---------- winscard ---------- */

int32_t SCardEstablishContext(DWORD dwScope, void *r1, void *r2, uintptr_t *phContext)
{
    *phContext = 1;
    return 0;
}

int32_t SCardListReadersA(uintptr_t hContext, const char *groups, char *readers, DWORD *pcchReaders)
{
    char list[32][65];
    int n = list_readers(list, 32);
    if (n <= 0)
        return (int32_t)SCARD_E_NO_READERS_AVAILABLE;
    DWORD needed = 1;
    for (int i = 0; i < n; i++)
        needed += (DWORD)strlen(list[i]) + 1;
    if (readers) {
        if (*pcchReaders < needed) {
            *pcchReaders = needed;
            return (int32_t)SCARD_E_INSUFFICIENT_BUFFER;
        }
        char *p = readers;
        for (int i = 0; i < n; i++) {
            strcpy(p, list[i]);
            p += strlen(list[i]) + 1;
        }
        *p = 0;
    }
    *pcchReaders = needed;
    return 0;
}

int32_t SCardListReaders(uintptr_t c, const char *g, char *r, DWORD *l) { return SCardListReadersA(c, g, r, l); }

int32_t SCardReleaseContext(uintptr_t hContext)
{
    return 0;
}
