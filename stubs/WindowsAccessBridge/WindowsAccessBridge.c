/*
 * A stand-in for the Java Access Bridge (WindowsAccessBridge-64.dll), a DLL of the Java runtime on Windows that
 * this machine lacks. Built as libWindowsAccessBridge-64.so, it exports the bridge functions that the library
 * calls, with the bridge's signatures and structure layouts (64-bit object handles, UTF-16 strings), and serves
 * one Java window, for whatever window handle it is given, from the text file named by the environment variable
 * ACCESS_BRIDGE_TREE: one element a line, indented two spaces a level, "role|name|x,y,width,height"; the first
 * line is the frame. An object handle is the element's line number, so there is nothing to release. Actions and
 * focus requests are printed on standard error, as it can do nothing else with them.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_ELEMENTS 512

typedef int32_t BOOL;
typedef int64_t AccessibleContext;

typedef struct {
  uint16_t name[1024], description[1024], role[256], role_en_US[256], states[256], states_en_US[256];
  int32_t indexInParent, childrenCount, x, y, width, height;
  BOOL accessibleComponent, accessibleAction, accessibleSelection, accessibleText, accessibleInterfaces;
} AccessibleContextInfo;

typedef struct {
  uint16_t name[256];
} AccessibleActionInfo;

typedef struct {
  int32_t actionsCount;
  AccessibleActionInfo actions[32];
} AccessibleActionsToDo;

/* The elements in the file's order; parent is the index of the parent, -1 for the frame. */
static struct {
  char role[256], name[1024];
  int depth, parent, bounds[4];
} elements[MAX_ELEMENTS];

static int count = -1;

/* Reads the tree file once. */
static void load(void) {
  if (count >= 0) return;
  count = 0;
  const char *path = getenv("ACCESS_BRIDGE_TREE");
  FILE *file = path ? fopen(path, "r") : NULL;
  char line[2048];
  while (file && count < MAX_ELEMENTS && fgets(line, sizeof line, file)) {
    line[strcspn(line, "\r\n")] = 0;
    int depth = (int)strspn(line, " ") / 2;
    char *role = line + 2 * depth, *name = strchr(role, '|'), *bounds = name ? strchr(name + 1, '|') : NULL;
    if (!bounds) continue;
    *name++ = 0;
    *bounds++ = 0;
    snprintf(elements[count].role, sizeof elements[count].role, "%s", role);
    snprintf(elements[count].name, sizeof elements[count].name, "%s", name);
    int *b = elements[count].bounds;
    sscanf(bounds, "%d,%d,%d,%d", &b[0], &b[1], &b[2], &b[3]);
    elements[count].depth = depth;
    elements[count].parent = -1;
    for (int i = count - 1; i >= 0; i--) {
      if (elements[i].depth < depth) {
        elements[count].parent = i;
        break;
      }
    }
    count++;
  }
  if (file) fclose(file);
}

static int valid(AccessibleContext ac) {
  load();
  return ac >= 1 && ac <= count;
}

/* Copies UTF-8 text into a UTF-16 buffer of the given size. */
static void widen(uint16_t *out, const char *in, int size) {
  const unsigned char *s = (const unsigned char *)in;
  int n = 0;
  while (*s && n < size - 1) {
    if (*s < 0x80) {
      out[n++] = *s++;
    } else if (*s < 0xE0 && s[1]) {
      out[n++] = (uint16_t)((s[0] & 0x1F) << 6 | (s[1] & 0x3F));
      s += 2;
    } else if (s[1] && s[2]) {
      out[n++] = (uint16_t)((s[0] & 0x0F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F));
      s += 3;
    } else {
      break;
    }
  }
  out[n] = 0;
}

void Windows_run(void) {
  load();
}

BOOL getAccessibleContextFromHWND(intptr_t window, int32_t *vmID, AccessibleContext *ac) {
  *vmID = 1;
  *ac = valid(1) ? 1 : 0;
  return *ac != 0;
}

AccessibleContext getAccessibleChildFromContext(int32_t vmID, AccessibleContext ac, int32_t index) {
  for (int i = 0; valid(ac) && i < count; i++) {
    if (elements[i].parent == ac - 1 && index-- == 0) return i + 1;
  }
  return 0;
}

AccessibleContext getAccessibleParentFromContext(int32_t vmID, AccessibleContext ac) {
  return valid(ac) ? elements[ac - 1].parent + 1 : 0;
}

AccessibleContext getTopLevelObject(int32_t vmID, AccessibleContext ac) {
  return valid(ac) ? 1 : 0;
}

BOOL isSameObject(int32_t vmID, AccessibleContext object1, AccessibleContext object2) {
  return object1 == object2;
}

BOOL getAccessibleContextInfo(int32_t vmID, AccessibleContext ac, AccessibleContextInfo *info) {
  if (!valid(ac)) return 0;
  int self = (int)ac - 1, parent = elements[self].parent;
  memset(info, 0, sizeof *info);
  widen(info->name, elements[self].name, 1024);
  widen(info->role, elements[self].role, 256);
  widen(info->role_en_US, elements[self].role, 256);
  for (int i = 0; i < count; i++) {
    if (parent >= 0 && elements[i].parent == parent && i < self) info->indexInParent++;
    if (elements[i].parent == self) info->childrenCount++;
  }
  info->x = elements[self].bounds[0];
  info->y = elements[self].bounds[1];
  info->width = elements[self].bounds[2];
  info->height = elements[self].bounds[3];
  info->accessibleComponent = info->accessibleAction = 1;
  return 1;
}

/* Gives the deepest element under the parent whose bounds hold the point, or the parent itself. */
BOOL getAccessibleContextAt(int32_t vmID, AccessibleContext parent, int32_t x, int32_t y, AccessibleContext *ac) {
  if (!valid(parent)) return 0;
  int found = (int)parent - 1;
  for (int i = found + 1; i < count && elements[i].depth > elements[parent - 1].depth; i++) {
    int *b = elements[i].bounds;
    if (elements[i].parent == found && x >= b[0] && x < b[0] + b[2] && y >= b[1] && y < b[1] + b[3]) found = i;
  }
  *ac = found + 1;
  return 1;
}

BOOL doAccessibleActions(int32_t vmID, AccessibleContext ac, AccessibleActionsToDo *actionsToDo, int32_t *failure) {
  *failure = -1;
  if (!valid(ac)) return 0;
  for (int i = 0; i < actionsToDo->actionsCount && i < 32; i++) {
    char action[256];
    int n = 0;
    for (; n < 255 && actionsToDo->actions[i].name[n]; n++) action[n] = (char)actionsToDo->actions[i].name[n];
    action[n] = 0;
    fprintf(stderr, "%s: %s\n", action, elements[ac - 1].name);
  }
  return 1;
}

BOOL requestFocus(int32_t vmID, AccessibleContext ac) {
  if (!valid(ac)) return 0;
  fprintf(stderr, "requestFocus: %s\n", elements[ac - 1].name);
  return 1;
}

void releaseJavaObject(int32_t vmID, AccessibleContext object) {
}
