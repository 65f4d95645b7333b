/*
 * Stand-in for the token vendor's PKCS#11 library (eps2003csp11.dll): SoftHSM2 with the two
 * behaviours of the vendor's token that the program relies on. Setting CKA_LABEL on a data object
 * of the application "TokenApplication" renames the token (the name is kept in $TOKEN_DIR and
 * reported by C_GetTokenInfo until C_InitToken empties the token), and such a data object is public
 * unless said otherwise (SoftHSM makes objects private by default). C_Logout without a login
 * answers CKR_USER_NOT_LOGGED_IN, as PKCS#11 has it (SoftHSM answers CKR_OK). Everything else is
 * SoftHSM's.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned long CK_ULONG, CK_RV, CK_SLOT_ID, CK_SESSION_HANDLE, CK_OBJECT_HANDLE, CK_ATTRIBUTE_TYPE;
typedef struct { CK_ATTRIBUTE_TYPE type; void *pValue; CK_ULONG ulValueLen; } CK_ATTRIBUTE;
typedef struct { unsigned char label[32], manufacturerID[32], model[16], serialNumber[16]; CK_ULONG rest[16]; } CK_TOKEN_INFO;
typedef struct { unsigned long slotID, state, flags, ulDeviceError; } CK_SESSION_INFO;
typedef struct { unsigned char major, minor; } CK_VERSION;
typedef CK_RV (*Fn)();
typedef struct { CK_VERSION version; Fn f[68]; } CK_FUNCTION_LIST;

/* indexes in CK_FUNCTION_LIST (PKCS#11 v2.x order) */
enum { F_GetTokenInfo = 6, F_InitToken = 9, F_GetSessionInfo = 15, F_Logout = 19, F_CreateObject = 20, F_GetAttributeValue = 24, F_SetAttributeValue = 25 };
#define CKA_CLASS 0x0
#define CKA_PRIVATE 0x2
#define CKA_LABEL 0x3
#define CKA_APPLICATION 0x10
#define CKA_VALUE 0x11
#define CKO_DATA 0x0
#define CKR_USER_NOT_LOGGED_IN 0x101

static CK_FUNCTION_LIST *real;
static CK_FUNCTION_LIST shim;

static void label_path(char *out, size_t size, const unsigned char serial[16])
{
    const char *dir = getenv("TOKEN_DIR");
    int n = 16;
    while (n > 0 && (serial[n - 1] == ' ' || serial[n - 1] == 0)) n--;
    snprintf(out, size, "%s/%.*s.label", dir ? dir : "/tmp", n, serial);
}

static CK_RV GetTokenInfo(CK_SLOT_ID slot, CK_TOKEN_INFO *info)
{
    CK_RV rv = real->f[F_GetTokenInfo](slot, info);
    char path[512], label[64];
    FILE *f;
    if (rv == 0) {
        label_path(path, sizeof path, info->serialNumber);
        if ((f = fopen(path, "r")) != NULL) {
            size_t n = fread(label, 1, 32, f);
            fclose(f);
            memset(info->label, ' ', 32);
            memcpy(info->label, label, n);
        }
    }
    return rv;
}

/* a re-initialised token is empty: it no longer has the name its data object gave it, only the label */
static CK_RV InitToken(CK_SLOT_ID slot, unsigned char *pin, CK_ULONG pinLength, unsigned char *label)
{
    CK_TOKEN_INFO info;
    char path[512];
    int serialKnown = real->f[F_GetTokenInfo](slot, &info) == 0;
    CK_RV rv = real->f[F_InitToken](slot, pin, pinLength, label);
    if (rv == 0 && serialKnown) {
        label_path(path, sizeof path, info.serialNumber);
        remove(path);
    }
    return rv;
}

static CK_RV Logout(CK_SESSION_HANDLE session)
{
    CK_SESSION_INFO info;
    /* CKS_RO_PUBLIC_SESSION and CKS_RW_PUBLIC_SESSION: nobody is logged in */
    if (real->f[F_GetSessionInfo](session, &info) == 0 && (info.state == 0 || info.state == 2))
        return CKR_USER_NOT_LOGGED_IN;
    return real->f[F_Logout](session);
}

static CK_RV CreateObject(CK_SESSION_HANDLE session, CK_ATTRIBUTE *templ, CK_ULONG count, CK_OBJECT_HANDLE *object)
{
    int isTokenApplication = 0, hasPrivate = 0;
    for (CK_ULONG i = 0; i < count; i++) {
        if (templ[i].type == CKA_APPLICATION && templ[i].ulValueLen == 16 && memcmp(templ[i].pValue, "TokenApplication", 16) == 0)
            isTokenApplication = 1;
        hasPrivate |= templ[i].type == CKA_PRIVATE;
    }
    if (!isTokenApplication || hasPrivate || count > 30)
        return real->f[F_CreateObject](session, templ, count, object);
    CK_ATTRIBUTE withPublic[32];
    unsigned char no = 0;
    memcpy(withPublic, templ, count * sizeof(CK_ATTRIBUTE));
    withPublic[count].type = CKA_PRIVATE;
    withPublic[count].pValue = &no;
    withPublic[count].ulValueLen = 1;
    return real->f[F_CreateObject](session, withPublic, count + 1, object);
}

static CK_RV SetAttributeValue(CK_SESSION_HANDLE session, CK_OBJECT_HANDLE object, CK_ATTRIBUTE *templ, CK_ULONG count)
{
    CK_ULONG cls = 99;
    char app[64] = { 0 };
    CK_ATTRIBUTE query[] = { { CKA_CLASS, &cls, sizeof cls }, { CKA_APPLICATION, app, sizeof app - 1 } };
    if (real->f[F_GetAttributeValue](session, object, query, 2UL) != 0 || cls != CKO_DATA || query[1].ulValueLen != 16 || memcmp(app, "TokenApplication", 16) != 0)
        return real->f[F_SetAttributeValue](session, object, templ, count);
    /* the token's own data object: its label is the token's name; SoftHSM keeps its value fixed */
    CK_ATTRIBUTE kept[32];
    CK_ULONG n = 0;
    for (CK_ULONG i = 0; i < count && n < 32; i++)
        if (templ[i].type != CKA_VALUE)
            kept[n++] = templ[i];
    CK_RV rv = real->f[F_SetAttributeValue](session, object, kept, n);
    for (CK_ULONG i = 0; rv == 0 && i < count; i++) {
        if (templ[i].type != CKA_LABEL)
            continue;
        CK_SESSION_INFO sessionInfo;
        CK_TOKEN_INFO tokenInfo;
        char path[512];
        FILE *f;
        real->f[F_GetSessionInfo](session, &sessionInfo);
        real->f[F_GetTokenInfo](sessionInfo.slotID, &tokenInfo);
        label_path(path, sizeof path, tokenInfo.serialNumber);
        if ((f = fopen(path, "w")) != NULL) {
            fwrite(templ[i].pValue, 1, templ[i].ulValueLen > 32 ? 32 : templ[i].ulValueLen, f);
            fclose(f);
        }
    }
    return rv;
}

CK_RV C_GetFunctionList(CK_FUNCTION_LIST **list)
{
    if (!real) {
        const char *path = getenv("TOKEN_PKCS11_LIBRARY");
        void *lib = dlopen(path ? path : "/usr/lib/softhsm/libsofthsm2.so", RTLD_NOW);
        CK_RV (*get)(CK_FUNCTION_LIST **) = lib ? (CK_RV (*)(CK_FUNCTION_LIST **))dlsym(lib, "C_GetFunctionList") : NULL;
        if (!get || get(&real) != 0)
            return 5; /* CKR_GENERAL_ERROR */
        shim = *real;
        shim.f[F_GetTokenInfo] = (Fn)GetTokenInfo;
        shim.f[F_InitToken] = (Fn)InitToken;
        shim.f[F_Logout] = (Fn)Logout;
        shim.f[F_CreateObject] = (Fn)CreateObject;
        shim.f[F_SetAttributeValue] = (Fn)SetAttributeValue;
    }
    *list = &shim;
    return 0;
}
