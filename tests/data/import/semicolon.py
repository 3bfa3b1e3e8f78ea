# One line per row: order;employee;date (yyyy-MM-dd);hours;description. One plan per order and employee.
TITLE = "Semikolonseparert"
DLG_FILTER = "CSV (*.csv)|*.csv"

def parse(importObject, inputFile):
    from System import DateTime, Decimal
    from System.Globalization import CultureInfo
    from System.IO import File
    plans = {}
    order = []
    for line in File.ReadAllLines(inputFile):
        check_cancellation()
        f = line.split(";")
        if len(f) != 5:
            raise InvalidInputDataException("Ugyldig linje: " + line)
        key = (f[0], f[1])
        if key not in plans:
            wp = importObject.CreateWorkPlan()
            wp.OrderRef = int(f[0])
            wp.EmployeeRef = int(f[1])
            wp.Description = f[4]
            plans[key] = wp
            order.append(wp)
        row = plans[key].CreateRow()
        row.Date = DateTime.ParseExact(f[2], "yyyy-MM-dd", CultureInfo.InvariantCulture)
        row.Amount = Decimal.Parse(f[3], CultureInfo.InvariantCulture)
        row.Description = f[4]
        info("Lest: " + line)
    for wp in order:
        wp.Submit()
