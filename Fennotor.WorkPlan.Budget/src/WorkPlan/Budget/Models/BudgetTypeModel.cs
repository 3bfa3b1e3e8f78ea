/*
 * Id and name of a budget type, as returned by IBudgetTypeService.GetBudgetType.
 */
namespace Fennotor.WorkPlan.Budget.Models
{
  public  class BudgetTypeModel
    {
      public int Id { get; set; }
      public string Name { get; set; }
    }
}
