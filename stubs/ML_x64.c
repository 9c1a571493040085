/*
 * Stand-in for the instrument's native library (ML_x64.dll) and the board behind it: not the
 * vendor's driver. It simulates one board in memory for the process and sends nothing over the
 * network. The board answers only at a loopback address (starting with "127.").
 *   ML_STUB_FPGA=1          the board is FPGA-based (else not); a connect must match it
 *   ML_STUB_BOARD_ID        board ID (default 7)
 *   ML_STUB_MODEL_NUMBER    model number (default 100)
 * 16 pages of 256 registers; register 11 of a page is the EEPROM data port for the address held
 * in register 10 of that page (256 EEPROM bytes a page).
 * Built by stubs.targets into libML_x64.so, which Mono loads for [DllImport("ML_x64.dll")].
 */
#include <stdlib.h>
#include <string.h>

#define PAGES 16
#define REGISTERS 256
#define EEPROM_ADDRESS_REG 10
#define EEPROM_DATA_REG 11

static unsigned short registers[PAGES][REGISTERS];
static unsigned char eeprom[PAGES][256];
static unsigned char connected[65536];

static int answers(const char *ip)
{
    return ip != NULL && strncmp(ip, "127.", 4) == 0;
}

static int setting(const char *name, int fallback)
{
    const char *value = getenv(name);
    return value != NULL && *value != '\0' ? atoi(value) : fallback;
}

int apiReadBoardID(unsigned short instance, const char *ip)
{
    return answers(ip) ? setting("ML_STUB_BOARD_ID", 7) : -1;
}

int apiReadModelNumber(unsigned short instance, const char *ip)
{
    return answers(ip) ? setting("ML_STUB_MODEL_NUMBER", 100) : -1;
}

int api_Connect(unsigned short instance, const char *ip, int fpgaBased)
{
    if (!answers(ip) || (fpgaBased != 0) != (setting("ML_STUB_FPGA", 0) == 1))
        return 0;
    connected[instance] = 1;
    return 1;
}

int api_Disconnect(unsigned short instance)
{
    if (!connected[instance])
        return 0;
    connected[instance] = 0;
    return 1;
}

int api_AccessBoardRegister(unsigned short instance, unsigned short readWrite, unsigned short index,
                            unsigned short reg, unsigned short *data)
{
    if (!connected[instance] || index >= PAGES || reg >= REGISTERS)
        return 0;
    if (reg == EEPROM_DATA_REG)
    {
        unsigned char *cell = &eeprom[index][registers[index][EEPROM_ADDRESS_REG] & 0xFF];
        if (readWrite == 1)
            *cell = (unsigned char)(*data & 0xFF);
        else
            *data = *cell;
    }
    else if (readWrite == 1)
        registers[index][reg] = *data;
    else
        *data = registers[index][reg];
    return 1;
}
