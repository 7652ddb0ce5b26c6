/*
 * Stand-in for BrileLin.dll of the camera SDK, which is not on these machines. It is not the SDK:
 * it runs the calls on an open device and on payloads against the cameras that the stand-in
 * BrileLinBase.dll simulates, computing every answer from its input.
 */
#include "brilelin_stub.h"
#include <errno.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define STUB_SDK_VERSION 0x01020000u

typedef struct { int64_t llVal, llMax, llMin, llInc; } IntVal;
typedef struct { double dVal, dMax, dMin, dInc; } FloatVal;
typedef struct { int64_t llVal; char acDesc[256]; } EnumItem;
typedef struct { int64_t llVal; uint32_t uItemCount; EnumItem astItems[64]; } EnumVal;
typedef struct { char acVal[1024]; } StringVal;
typedef struct { int32_t eType, eNameSpace, eVisibility, eAccessMode, nLevel; char acName[256], acDesc[256]; } NodeInfo;
typedef struct { uint64_t ullReceiveDataSize; uint32_t uThrowFrameCount; uint64_t ullNetRecvFrameCount, ullLost, ullReq, ullResend; } NetTransInfo;
typedef struct { uint64_t ullWidth, ullHeight, ullOffsetX, ullOffsetY, ullPaddingX, ullPaddingY; int32_t ePixelType; uint8_t aucRsvExt[32]; } ImgProps;
typedef struct {
    uint64_t ullFrameID;
    uint8_t bIsComplete, bHasChunkData;
    uint64_t ullTimeStamp;
    int32_t ePayloadMode;
    ImgProps stImgProperties;
    uint64_t ullLost, ullReq, ullResend;
    uint8_t aucRsvExt[64];
} PayloadProps;
typedef struct {
    uint64_t ullFrameID;
    uint8_t bIsComplete, bHasChunkData;
    int32_t ePayloadMode;
    uint64_t ullWidth, ullHeight, ullOffsetX, ullOffsetY, ullPaddingX, ullPaddingY;
    int32_t ePixelType;
    uint32_t uTimeStamp, uCounter, uFrameCounter;
    float fExposure, fGain;
    uint64_t ullLost, ullReq, ullResend;
    uint8_t aucRsvExt[64];
} PayloadPropsEx;
typedef struct { uint64_t ullId, ullLength; void *pvData; } ChunkData;
typedef struct { uint32_t uCount; ChunkData astChunkData[256]; } ChunkList;
typedef struct { int32_t ePixelType; uint32_t uWidth, uHeight; float fFrameRate; uint32_t uQuality, uFormatType; const char *pcFilePath; } RecordInfo;

/* ---- devices ---- */

/* locks the device when it answers BL_OK */
static uint32_t lock_open(void *h, Device **pd)
{
    Device *d = bl_device(h);
    if (!d) return BL_E_INCORRECT_INIT_OBJECT;
    pthread_mutex_lock(&d->lock);
    if (!d->opened) {
        pthread_mutex_unlock(&d->lock);
        return BL_E_NOT_OPEN;
    }
    *pd = d;
    return BL_OK;
}

static uint32_t unlock(Device *d, uint32_t ret)
{
    pthread_mutex_unlock(&d->lock);
    return ret;
}

/* lock_open, for a node tree that the device has */
static uint32_t lock_tree(void *h, int xml, Device **pd)
{
    uint32_t ret = lock_open(h, pd);
    if (ret == BL_OK && (xml < 0 || xml > 31 || !((*pd)->xmlMask >> xml & 1))) ret = unlock(*pd, BL_E_NODE_XML_TYPE);
    return ret;
}

API uint32_t BrileLinGetSDKVersion(void)
{
    return STUB_SDK_VERSION;
}

API uint32_t BrileLinOpenDevice(void *h)
{
    Device *d = bl_device(h);
    if (!d) return BL_E_INCORRECT_INIT_OBJECT;
    pthread_mutex_lock(&d->lock);
    uint32_t ret = d->opened ? BL_E_ALREADY_OPEN
                   : __sync_bool_compare_and_swap(&d->cam->openedBy, 0, 1) ? BL_OK : BL_E_OCCUPANCY;
    if (ret == BL_OK) d->opened = 1;
    bl_log("open %s: %u", d->cam->serial, ret);
    return unlock(d, ret);
}

API uint32_t BrileLinCloseDevice(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    bl_stop_grab(d);
    if (d->record) fclose(d->record), d->record = NULL;
    d->opened = d->clOpened = 0;
    d->cam->openedBy = 0;
    bl_log("close %s", d->cam->serial);
    return unlock(d, BL_OK);
}

API uint8_t BrileLinIsDeviceOpened(void *h)
{
    Device *d = bl_device(h);
    return d && d->opened;
}

API uint32_t BrileLinCLOpenCamera(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    ret = d->cam->tl != TL_CL ? BL_E_NOT_SUPPORT : d->clOpened ? BL_E_ALREADY_OPEN : BL_OK;
    if (ret == BL_OK) d->clOpened = 1;
    return unlock(d, ret);
}

API uint32_t BrileLinCLCloseCamera(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    ret = d->cam->tl != TL_CL ? BL_E_NOT_SUPPORT : !d->clOpened ? BL_E_NOT_OPEN : BL_OK;
    d->clOpened = 0;
    return unlock(d, ret);
}

API uint8_t BrileLinCLIsCameraOpened(void *h)
{
    Device *d = bl_device(h);
    return d && d->clOpened;
}

/* ---- acquisition ---- */

API uint8_t BrileLinIsGrabbing(void *h)
{
    Device *d = bl_device(h);
    return d && d->grabbing;
}

API uint32_t BrileLinGetGrabStrategy(void *h, uint32_t *v)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    *v = d->strategy;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetGrabStrategy(void *h, uint32_t v)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (v > STRATEGY_UPCOMING) return unlock(d, BL_E_PARAM_INVALID);
    d->strategy = v;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetGrabTimeout(void *h, uint32_t *v)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    *v = d->timeout;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetGrabTimeout(void *h, uint32_t v)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    d->timeout = v;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetGrabBufferCount(void *h, uint32_t *v)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    *v = d->bufferCount;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetGrabBufferCount(void *h, uint32_t v)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (v < 1 || v > QUEUE_MAX) return unlock(d, BL_E_PARAM_INVALID);
    d->bufferCount = v;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinStartGrabbing(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (d->grabbing) return unlock(d, BL_E_ALREADY_GRABBING);
    bl_start_grab(d);
    bl_log("start grabbing %s", d->cam->serial);
    return unlock(d, BL_OK);
}

API uint32_t BrileLinStopGrabbing(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (!d->grabbing) return unlock(d, BL_E_NOT_GRABBING);
    bl_stop_grab(d);
    bl_log("stop grabbing %s", d->cam->serial);
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGrab(void *h, void **payload)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (!d->grabbing) return unlock(d, BL_E_NOT_GRABBING);
    if (d->strategy == STRATEGY_UPCOMING) d->queued = 0;
    uint64_t at = bl_now_us() + (uint64_t)d->timeout * 1000u;
    struct timespec deadline = { (time_t)(at / 1000000u), (long)(at % 1000000u) * 1000 };
    while (d->grabbing && d->queued == 0)
        if (pthread_cond_timedwait(&d->cond, &d->lock, &deadline) == ETIMEDOUT) break;
    if (d->queued == 0) return unlock(d, d->grabbing ? BL_E_GRAB_TIMEOUT : BL_E_GRAB_INTERRUPTED);
    Frame f = d->queue[0];
    memmove(d->queue, d->queue + 1, sizeof(Frame) * (size_t)--d->queued);
    d->delivered++;
    *payload = bl_make_payload(d, &f);
    return unlock(d, BL_OK);
}

API uint32_t BrileLinFreePayload(void *h, Payload *p)
{
    Device *d = bl_device(h);
    if (!d) return BL_E_INCORRECT_INIT_OBJECT;
    if (!p || p->dev != d) return BL_E_PARAM_INVALID;
    bl_free_payload(p);
    return BL_OK;
}

API uint32_t BrileLinClearPayloadBuffer(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    d->queued = 0;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetNetTransInfo(void *h, NetTransInfo *info)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    memset(info, 0, sizeof *info);
    info->ullReceiveDataSize = d->bytes;
    info->uThrowFrameCount = (uint32_t)d->thrown;
    info->ullNetRecvFrameCount = d->delivered;
    return unlock(d, BL_OK);
}

/* ---- nodes ---- */

/* ranges and read-only values that follow the others */
static void refresh(Device *d)
{
    Camera *c = d->cam;
    bl_node(d, XML_CAMERA, "Width")->imax = c->sensorW - bl_int(d, "OffsetX");
    bl_node(d, XML_CAMERA, "Height")->imax = c->sensorH - bl_int(d, "OffsetY");
    bl_node(d, XML_CAMERA, "OffsetX")->imax = c->sensorW - bl_int(d, "Width");
    bl_node(d, XML_CAMERA, "OffsetY")->imax = c->sensorH - bl_int(d, "Height");
    Node *rate = bl_node(d, XML_CAMERA, "AcquisitionMaxLineRate");
    if (rate)
        rate->fval = 1e6 * (double)bl_int(d, "Height") / bl_frame_period_us(d);
    else
        for (int i = 0; i < d->nodeCount; i++)
            if (strstr(d->nodes[i].name, "FrameRate")) d->nodes[i].fval = 1e6 / bl_frame_period_us(d);
    bl_node(d, XML_DS, "StreamDeliveredFrameCount")->ival = (int64_t)d->delivered;
}

/* Finds a node of the open device and locks the device when it answers BL_OK. type 0 takes any
 * type; access 0 checks nothing, ACC_RO asks to read and ACC_WO to write. */
static uint32_t lock_node(void *h, int xml, const char *key, int type, int access, Device **pd, Node **pn)
{
    Device *d;
    uint32_t ret = lock_tree(h, xml, &d);
    if (ret) return ret;
    Node *n = bl_node(d, xml, key);
    if (xml == XML_CAMERA && d->cam->tl == TL_CL && !d->clOpened) ret = BL_E_NOT_OPEN;
    else if (!n) ret = BL_E_NODE_NAME_INVALID;
    else if (type && n->type != type) ret = BL_E_NODE_TYPE_UNMATCH;
    else if (access == ACC_RO && n->access == ACC_WO) ret = BL_E_NODE_READ_FORBIDDEN;
    else if (access == ACC_WO && (n->access == ACC_RO || (d->grabbing && xml == XML_CAMERA &&
             (n->name[0] == 'W' || n->name[0] == 'H' || n->name[0] == 'O' || n->name[0] == 'P'))))
        ret = BL_E_NODE_WRITE_FORBIDDEN; /* the image size and format stay while grabbing */
    if (ret) return unlock(d, ret);
    refresh(d);
    *pd = d, *pn = n;
    return BL_OK;
}

static uint32_t set_int(Device *d, Node *n, int64_t v)
{
    if (v < n->imin || v > n->imax || (v - n->imin) % n->iinc != 0) return BL_E_NODE_VALUE;
    n->ival = v;
    refresh(d);
    return BL_OK;
}

static uint32_t set_float(Device *d, Node *n, double v)
{
    if (v < n->fmin || v > n->fmax) return BL_E_NODE_VALUE;
    n->fval = v;
    refresh(d);
    return BL_OK;
}

static const EnumEntry *entry(Node *n, const char *name, int64_t val)
{
    for (const EnumEntry *e = n->entries; e->name; e++)
        if (name ? strcmp(e->name, name) == 0 : e->val == val) return e;
    return NULL;
}

static uint32_t set_enum(Device *d, Node *n, const char *name, int64_t val)
{
    const EnumEntry *e = entry(n, name, val);
    if (!e) return BL_E_NODE_VALUE;
    n->ival = e->val;
    refresh(d);
    return BL_OK;
}

static uint32_t set_string(Node *n, const char *v)
{
    if (!v || strlen(v) >= sizeof n->sval) return BL_E_NODE_VALUE;
    strcpy(n->sval, v);
    return BL_OK;
}

API uint32_t BrileLinGetNodeIntValueEx(void *h, int xml, const char *key, IntVal *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_INT, ACC_RO, &d, &n);
    if (ret) return ret;
    v->llVal = n->ival, v->llMax = n->imax, v->llMin = n->imin, v->llInc = n->iinc;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetNodeIntValueEx(void *h, int xml, const char *key, int64_t v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_INT, ACC_WO, &d, &n);
    return ret ? ret : unlock(d, set_int(d, n, v));
}

API uint32_t BrileLinGetNodeFloatValueEx(void *h, int xml, const char *key, FloatVal *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_FLOAT, ACC_RO, &d, &n);
    if (ret) return ret;
    v->dVal = n->fval, v->dMax = n->fmax, v->dMin = n->fmin, v->dInc = n->finc;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetNodeFloatValueEx(void *h, int xml, const char *key, double v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_FLOAT, ACC_WO, &d, &n);
    return ret ? ret : unlock(d, set_float(d, n, v));
}

API uint32_t BrileLinGetNodeBoolValueEx(void *h, int xml, const char *key, int32_t *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_BOOL, ACC_RO, &d, &n);
    if (ret) return ret;
    *v = n->ival != 0;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetNodeBoolValueEx(void *h, int xml, const char *key, int32_t v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_BOOL, ACC_WO, &d, &n);
    if (ret) return ret;
    n->ival = v != 0;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetNodeStringValueEx(void *h, int xml, const char *key, StringVal *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_STRING, ACC_RO, &d, &n);
    if (ret) return ret;
    snprintf(v->acVal, sizeof v->acVal, "%s", n->sval);
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetNodeStringValueEx(void *h, int xml, const char *key, const char *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_STRING, ACC_WO, &d, &n);
    return ret ? ret : unlock(d, set_string(n, v));
}

API uint32_t BrileLinGetNodeEnumValueEx(void *h, int xml, const char *key, EnumVal *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_ENUM, ACC_RO, &d, &n);
    if (ret) return ret;
    memset(v, 0, sizeof *v);
    v->llVal = n->ival;
    for (const EnumEntry *e = n->entries; e->name; e++, v->uItemCount++) {
        v->astItems[v->uItemCount].llVal = e->val;
        snprintf(v->astItems[v->uItemCount].acDesc, 256, "%s", e->name);
    }
    return unlock(d, BL_OK);
}

API uint32_t BrileLinSetNodeEnumValueEx(void *h, int xml, const char *key, int64_t v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_ENUM, ACC_WO, &d, &n);
    return ret ? ret : unlock(d, set_enum(d, n, NULL, v));
}

API uint32_t BrileLinSetNodeEnumValueByStringEx(void *h, int xml, const char *key, const char *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_ENUM, ACC_WO, &d, &n);
    if (ret) return ret;
    return unlock(d, v ? set_enum(d, n, v, 0) : BL_E_NODE_VALUE);
}

/* TriggerSoftware gives a frame only while grabbing with the trigger on Software */
API uint32_t BrileLinSetNodeCommandValueEx(void *h, int xml, const char *key)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, NODE_CMD, ACC_WO, &d, &n);
    if (ret) return ret;
    if (strcmp(n->name, "TriggerSoftware") == 0 && d->grabbing && bl_int(d, "TriggerMode") == 1 &&
        bl_int(d, "TriggerSource") == 0) {
        d->triggers++;
        pthread_cond_broadcast(&d->cond);
    }
    return unlock(d, BL_OK);
}

/* With no array only the count is written; else up to *count nodes, and *count says how many. */
API uint32_t BrileLinGetNodesEx(void *h, int xml, NodeInfo *nodes, uint32_t *count)
{
    Device *d;
    uint32_t ret = lock_tree(h, xml, &d);
    if (ret) return ret;
    uint32_t found = 0;
    for (int i = 0; i < d->nodeCount; i++) {
        Node *n = &d->nodes[i];
        if (n->xml != xml) continue;
        if (nodes && found < *count) {
            NodeInfo *o = &nodes[found];
            memset(o, 0, sizeof *o);
            o->eType = n->type, o->eNameSpace = 1, o->eVisibility = n->vis, o->eAccessMode = n->access, o->nLevel = 1;
            snprintf(o->acName, 256, "%s", n->name);
            snprintf(o->acDesc, 256, "%s", n->name);
        } else if (nodes) {
            break;
        }
        found++;
    }
    *count = found;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetNodeTypeEx(void *h, int xml, const char *key, int32_t *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, 0, 0, &d, &n);
    if (ret) return ret;
    *v = n->type;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetNodeNamespaceEx(void *h, int xml, const char *key, int32_t *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, 0, 0, &d, &n);
    if (ret) return ret;
    *v = 1; /* every node of the stand-in has a standard name */
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetNodeVisibilityEx(void *h, int xml, const char *key, int32_t *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, 0, 0, &d, &n);
    if (ret) return ret;
    *v = n->vis;
    return unlock(d, BL_OK);
}

API uint32_t BrileLinGetNodeAccessModeEx(void *h, int xml, const char *key, int32_t *v)
{
    Device *d;
    Node *n;
    uint32_t ret = lock_node(h, xml, key, 0, 0, &d, &n);
    if (ret) return ret;
    *v = n->access;
    return unlock(d, BL_OK);
}

/* name=value lines for every writable node of the tree */
API uint32_t BrileLinFeatureSaveEx(void *h, int xml, const char *file)
{
    Device *d;
    uint32_t ret = lock_tree(h, xml, &d);
    if (ret) return ret;
    FILE *f = file ? fopen(file, "w") : NULL;
    if (!f) return unlock(d, BL_E_FILE_OPEN_FAILED);
    for (int i = 0; i < d->nodeCount; i++) {
        Node *n = &d->nodes[i];
        if (n->xml != xml || n->access != ACC_RW) continue;
        if (n->type == NODE_FLOAT) fprintf(f, "%s=%.17g\n", n->name, n->fval);
        else if (n->type == NODE_ENUM) fprintf(f, "%s=%s\n", n->name, entry(n, NULL, n->ival)->name);
        else if (n->type == NODE_STRING) fprintf(f, "%s=%s\n", n->name, n->sval);
        else fprintf(f, "%s=%lld\n", n->name, (long long)n->ival);
    }
    fclose(f);
    return unlock(d, BL_OK);
}

/* Applies the file twice, so that a size and its offset can each be set while the other still
 * holds its old value; the first refusal of the second pass is answered. */
API uint32_t BrileLinFeatureLoadEx(void *h, int xml, const char *file)
{
    Device *d;
    uint32_t ret = lock_tree(h, xml, &d);
    if (ret) return ret;
    FILE *f = file ? fopen(file, "r") : NULL;
    if (!f) return unlock(d, BL_E_FILE_OPEN_FAILED);
    char line[1200];
    for (int pass = 0; pass < 2; pass++) {
        rewind(f);
        while (fgets(line, sizeof line, f)) {
            char *eq = strchr(line, '=');
            if (!eq) continue;
            *eq++ = 0;
            eq[strcspn(eq, "\r\n")] = 0;
            Node *n = bl_node(d, xml, line);
            uint32_t r = !n || n->access != ACC_RW ? BL_E_NODE_NAME_INVALID
                         : n->type == NODE_INT ? set_int(d, n, strtoll(eq, NULL, 10))
                         : n->type == NODE_FLOAT ? set_float(d, n, strtod(eq, NULL))
                         : n->type == NODE_ENUM ? set_enum(d, n, eq, 0)
                         : n->type == NODE_STRING ? set_string(n, eq)
                         : (n->ival = strtoll(eq, NULL, 10) != 0, BL_OK);
            if (pass == 1 && r && !ret) ret = r;
        }
    }
    fclose(f);
    return unlock(d, ret);
}

/* the camera tree without Ex */
API uint32_t BrileLinGetNodeIntValue(void *h, const char *k, IntVal *v) { return BrileLinGetNodeIntValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeIntValue(void *h, const char *k, int64_t v) { return BrileLinSetNodeIntValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeFloatValue(void *h, const char *k, FloatVal *v) { return BrileLinGetNodeFloatValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeFloatValue(void *h, const char *k, double v) { return BrileLinSetNodeFloatValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeBoolValue(void *h, const char *k, int32_t *v) { return BrileLinGetNodeBoolValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeBoolValue(void *h, const char *k, int32_t v) { return BrileLinSetNodeBoolValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeStringValue(void *h, const char *k, StringVal *v) { return BrileLinGetNodeStringValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeStringValue(void *h, const char *k, const char *v) { return BrileLinSetNodeStringValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeEnumValue(void *h, const char *k, EnumVal *v) { return BrileLinGetNodeEnumValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeEnumValue(void *h, const char *k, int64_t v) { return BrileLinSetNodeEnumValueEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeEnumValueByString(void *h, const char *k, const char *v) { return BrileLinSetNodeEnumValueByStringEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinSetNodeCommandValue(void *h, const char *k) { return BrileLinSetNodeCommandValueEx(h, XML_CAMERA, k); }
API uint32_t BrileLinGetNodes(void *h, NodeInfo *n, uint32_t *c) { return BrileLinGetNodesEx(h, XML_CAMERA, n, c); }
API uint32_t BrileLinGetNodeType(void *h, const char *k, int32_t *v) { return BrileLinGetNodeTypeEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeNamespace(void *h, const char *k, int32_t *v) { return BrileLinGetNodeNamespaceEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeVisibility(void *h, const char *k, int32_t *v) { return BrileLinGetNodeVisibilityEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinGetNodeAccessMode(void *h, const char *k, int32_t *v) { return BrileLinGetNodeAccessModeEx(h, XML_CAMERA, k, v); }
API uint32_t BrileLinFeatureSave(void *h, const char *f) { return BrileLinFeatureSaveEx(h, XML_CAMERA, f); }
API uint32_t BrileLinFeatureLoad(void *h, const char *f) { return BrileLinFeatureLoadEx(h, XML_CAMERA, f); }

/* ---- payloads and images ---- */

API uint32_t BrileLinPayloadGetProperties(Payload *p, PayloadProps *o)
{
    if (!p) return BL_E_PARAM_INVALID;
    memset(o, 0, sizeof *o);
    o->ullFrameID = p->frame.id, o->bIsComplete = 1, o->bHasChunkData = 1, o->ullTimeStamp = p->frame.timestamp;
    o->ePayloadMode = 1; /* 2D */
    o->stImgProperties.ullWidth = (uint64_t)p->frame.w, o->stImgProperties.ullHeight = (uint64_t)p->frame.h;
    o->stImgProperties.ullOffsetX = (uint64_t)p->frame.offx, o->stImgProperties.ullOffsetY = (uint64_t)p->frame.offy;
    o->stImgProperties.ePixelType = p->frame.pix;
    return BL_OK;
}

API uint32_t BrileLinPayloadGetPropertiesEx(Payload *p, PayloadPropsEx *o)
{
    if (!p) return BL_E_PARAM_INVALID;
    memset(o, 0, sizeof *o);
    o->ullFrameID = p->frame.id, o->bIsComplete = 1, o->bHasChunkData = 1, o->ePayloadMode = 1;
    o->ullWidth = (uint64_t)p->frame.w, o->ullHeight = (uint64_t)p->frame.h;
    o->ullOffsetX = (uint64_t)p->frame.offx, o->ullOffsetY = (uint64_t)p->frame.offy;
    o->ePixelType = p->frame.pix;
    o->uTimeStamp = (uint32_t)p->frame.timestamp, o->uCounter = o->uFrameCounter = (uint32_t)p->frame.id;
    o->fExposure = (float)p->frame.exposure, o->fGain = (float)p->frame.gain;
    return BL_OK;
}

API uint32_t BrileLinPayloadGetImageData(Payload *p, void **data)
{
    if (!p) return BL_E_PARAM_INVALID;
    *data = p->data;
    return BL_OK;
}

API uint32_t BrileLinPayloadGetChunkList(Payload *p, ChunkList *o)
{
    if (!p) return BL_E_PARAM_INVALID;
    memset(o, 0, sizeof *o);
    o->uCount = 2;
    o->astChunkData[0] = (ChunkData){ 1, 8, &p->chunkId };   /* frame ID */
    o->astChunkData[1] = (ChunkData){ 2, 8, &p->chunkTime }; /* timestamp, us */
    return BL_OK;
}

static int source_supported(int pix)
{
    return pix == PIX_MONO8 || pix == PIX_MONO12 || pix == PIX_RGB8 || pix == PIX_BGR8 || pix == PIX_BAYERRG8;
}

/* One pixel as 8-bit RGB. Zoom scales 12 bits down to 8, else they are clipped at 255. A Bayer
 * RG cell gives its colour to its four pixels; algorithm 1 averages the cell's two greens. */
static void rgb_at(const uint8_t *s, int pix, int w, int h, int x, int y, int zoom, int algorithm, uint8_t c[3])
{
    size_t i = (size_t)y * w + x;
    if (pix == PIX_MONO8) {
        c[0] = c[1] = c[2] = s[i];
    } else if (pix == PIX_MONO12) {
        int v = s[2 * i] | s[2 * i + 1] << 8;
        c[0] = c[1] = c[2] = (uint8_t)(zoom ? v >> 4 : v > 255 ? 255 : v);
    } else if (pix == PIX_RGB8 || pix == PIX_BGR8) {
        int r = pix == PIX_RGB8 ? 0 : 2;
        c[0] = s[3 * i + r], c[1] = s[3 * i + 1], c[2] = s[3 * i + 2 - r];
    } else {
        int cx = x & ~1, cy = y & ~1, nx = cx + 1 < w ? cx + 1 : cx, ny = cy + 1 < h ? cy + 1 : cy;
        int g1 = s[(size_t)cy * w + nx], g2 = s[(size_t)ny * w + cx];
        c[0] = s[(size_t)cy * w + cx], c[1] = (uint8_t)(algorithm ? (g1 + g2) / 2 : g1), c[2] = s[(size_t)ny * w + nx];
    }
}

static uint32_t convert(const ImgProps *props, const uint8_t *src, int dst, int zoom, int algorithm, uint8_t *out, int64_t *size)
{
    if (!props || !src || !size) return BL_E_PARAM_INVALID;
    if (!source_supported(props->ePixelType) || (dst != PIX_MONO8 && dst != PIX_RGB8 && dst != PIX_BGR8))
        return BL_E_IMAGE_TYPE_NOT_SUPPORT;
    int w = (int)props->ullWidth, h = (int)props->ullHeight, bpp = dst == PIX_MONO8 ? 1 : 3;
    int64_t need = (int64_t)w * h * bpp;
    if (!out) {
        *size = need;
        return BL_OK;
    }
    if (*size < need) return BL_E_INSUFFICIENT_MEMORY_LENGTH;
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            uint8_t c[3], *o = out + ((size_t)y * w + x) * bpp;
            rgb_at(src, props->ePixelType, w, h, x, y, zoom, algorithm, c);
            if (dst == PIX_MONO8) o[0] = (uint8_t)((77 * c[0] + 150 * c[1] + 29 * c[2]) >> 8);
            else if (dst == PIX_RGB8) o[0] = c[0], o[1] = c[1], o[2] = c[2];
            else o[0] = c[2], o[1] = c[1], o[2] = c[0];
        }
    *size = need;
    return BL_OK;
}

API uint32_t BrileLinPayloadConvertImage(const ImgProps *props, const uint8_t *src, int32_t dst, int32_t zoom, uint8_t *out, int64_t *size)
{
    return convert(props, src, dst, zoom, 0, out, size);
}

API uint32_t BrileLinPayloadConvertImageEx(const ImgProps *props, const uint8_t *src, int32_t dst, int32_t zoom, int32_t algorithm,
                                           uint8_t *out, int64_t *size)
{
    return convert(props, src, dst, zoom, algorithm, out, size);
}

static void put32(uint8_t *b, uint32_t v)
{
    b[0] = (uint8_t)v, b[1] = (uint8_t)(v >> 8), b[2] = (uint8_t)(v >> 16), b[3] = (uint8_t)(v >> 24);
}

/* a 24-bit BMP of the raw image */
API uint32_t BrileLinPayloadSaveImage(const char *path, int32_t pix, const uint8_t *data, int64_t w, int64_t h)
{
    if (!path || !data || w <= 0 || h <= 0) return BL_E_PARAM_INVALID;
    if (!source_supported(pix)) return BL_E_IMAGE_TYPE_NOT_SUPPORT;
    FILE *f = fopen(path, "wb");
    if (!f) return BL_E_IMAGE_SAVE_FAILED;
    uint32_t stride = (uint32_t)(w * 3 + 3) & ~3u;
    uint8_t head[54] = { 'B', 'M' }, *row = calloc(stride, 1);
    put32(head + 2, 54 + stride * (uint32_t)h), put32(head + 10, 54), put32(head + 14, 40);
    put32(head + 18, (uint32_t)w), put32(head + 22, (uint32_t)h), head[26] = 1, head[28] = 24;
    put32(head + 34, stride * (uint32_t)h);
    fwrite(head, 1, sizeof head, f);
    for (int64_t y = h - 1; y >= 0; y--) {
        for (int64_t x = 0; x < w; x++) {
            uint8_t c[3];
            rgb_at(data, pix, (int)w, (int)h, (int)x, (int)y, 1, 0, c);
            row[3 * x] = c[2], row[3 * x + 1] = c[1], row[3 * x + 2] = c[0];
        }
        fwrite(row, 1, stride, f);
    }
    free(row);
    return fclose(f) == 0 ? BL_OK : BL_E_IMAGE_SAVE_FAILED;
}

/* ---- recording: a header, then frame ID, byte count and pixels for each frame ---- */

API uint32_t BrileLinStartRecord(void *h, RecordInfo info)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (d->record || !info.pcFilePath || !info.uWidth || !info.uHeight) return unlock(d, BL_E_PARAM_INVALID);
    if (info.ePixelType != PIX_MONO8 && info.ePixelType != PIX_RGB8 && info.ePixelType != PIX_BGR8)
        return unlock(d, BL_E_IMAGE_TYPE_NOT_SUPPORT);
    d->record = fopen(info.pcFilePath, "wb");
    if (!d->record) return unlock(d, BL_E_FILE_OPEN_FAILED);
    d->recW = (int)info.uWidth, d->recH = (int)info.uHeight, d->recPix = info.ePixelType, d->recFrames = 0;
    uint32_t head[6] = { 0x43524C42u /* "BLRC" */, info.uWidth, info.uHeight, (uint32_t)info.ePixelType, 0, 0 };
    memcpy(&head[4], &info.fFrameRate, 4);
    fwrite(head, sizeof head, 1, d->record);
    return unlock(d, BL_OK);
}

API uint32_t BrileLinInputOneFrame(void *h, Payload *p)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (!d->record || !p) return unlock(d, BL_E_PARAM_INVALID);
    if (p->frame.w != d->recW || p->frame.h != d->recH) return unlock(d, BL_E_IMAGE_INVALID);
    ImgProps props = { (uint64_t)p->frame.w, (uint64_t)p->frame.h, 0, 0, 0, 0, p->frame.pix, { 0 } };
    int64_t size = 0;
    convert(&props, p->data, d->recPix, 1, 0, NULL, &size);
    uint8_t *buf = malloc((size_t)size);
    ret = convert(&props, p->data, d->recPix, 1, 0, buf, &size);
    if (ret == BL_OK) {
        uint64_t id = p->frame.id;
        uint32_t n = (uint32_t)size;
        fwrite(&id, 8, 1, d->record), fwrite(&n, 4, 1, d->record), fwrite(buf, 1, (size_t)size, d->record);
        d->recFrames++;
    }
    free(buf);
    return unlock(d, ret);
}

API uint32_t BrileLinStopRecord(void *h)
{
    Device *d;
    uint32_t ret = lock_open(h, &d);
    if (ret) return ret;
    if (!d->record) return unlock(d, BL_E_PARAM_INVALID);
    fseek(d->record, 20, SEEK_SET);
    fwrite(&d->recFrames, 4, 1, d->record);
    fclose(d->record);
    d->record = NULL;
    return unlock(d, BL_OK);
}
