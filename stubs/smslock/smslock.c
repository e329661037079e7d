/*
 * Stand-in for smslock.dll, the machine maker's native library that keeps the SIM's own number
 * and the lock phrase. Built as libsmslock.so, which Mono loads for [DllImport("smslock.dll")].
 * It keeps both in a small text file instead, named by SMSLOCK_STORE (default smslock.txt in the
 * working directory): the number on the first line, the phrase on the second.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OP_CHECK_PHRASE 15
#define OP_SET_PHRASE 17
#define OP_SET_NUMBER 18
#define FIELD_SIZE 1024

static const char *store_path(void)
{
    const char *path = getenv("SMSLOCK_STORE");
    return path != NULL && path[0] != '\0' ? path : "smslock.txt";
}

static void load(char fields[2][FIELD_SIZE])
{
    FILE *f = fopen(store_path(), "r");
    fields[0][0] = fields[1][0] = '\0';
    if (f == NULL)
        return;
    for (int i = 0; i < 2 && fgets(fields[i], FIELD_SIZE, f) != NULL; i++)
        fields[i][strcspn(fields[i], "\n")] = '\0';
    fclose(f);
}

static unsigned int save(char fields[2][FIELD_SIZE])
{
    FILE *f = fopen(store_path(), "w");
    if (f == NULL)
        return 1;
    fprintf(f, "%s\n%s\n", fields[0], fields[1]);
    return fclose(f) == 0 ? 0 : 1;
}

/* Returns 0 on success. The ten out arrays are not used by these opcodes. */
unsigned int StartPTL(int opcode, int setstatus, const char *string1, int sizestr,
                      unsigned char *out1, unsigned char *out2, unsigned char *out3,
                      unsigned char *out4, unsigned char *out5, unsigned char *out6,
                      unsigned char *out7, unsigned char *out8, unsigned char *out9,
                      unsigned char *out10)
{
    char fields[2][FIELD_SIZE];
    size_t length = string1 == NULL || sizestr < 0 ? 0 : strnlen(string1, (size_t)sizestr);
    int field = opcode == OP_SET_NUMBER ? 0 : 1;

    load(fields);
    switch (opcode)
    {
    case OP_SET_NUMBER:
    case OP_SET_PHRASE:
        if (length == 0 || length >= FIELD_SIZE || memchr(string1, '\n', length) != NULL)
            return 1;
        memcpy(fields[field], string1, length);
        fields[field][length] = '\0';
        return save(fields);
    case OP_CHECK_PHRASE:
        return fields[1][0] != '\0' && strlen(fields[1]) == length &&
               strncmp(fields[1], string1, length) == 0 ? 0 : 1;
    default:
        return 1;
    }
}
