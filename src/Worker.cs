/*
 * A Population entry for one worker type. Init looks up the WorkerData for the id, fills the name,
 * sprite and description from it and from localized text, and copies its food use into the
 * inherited ConsumeFoodSingleCount.
 */
using UnityEngine;

public class Worker : Population
{	
	WorkerId id;
	public SLGSanGuo.DataClass.WorkerData WorkerData{get{return workerData;}}
	SLGSanGuo.DataClass.WorkerData workerData;
	
	public string NameText{get{return nameText;}}
	public string SpriteNameText{get{return spriteNameText;}}
	public string DescriptionText{get{return descriptionText;}}
	string nameText;
	string spriteNameText;
	string descriptionText;
	
	public Building Building{get{return building;} set{building=value;}}
	public Resource Resource{get{return resource;} set{resource=value;}}
	
	Building building;
	Resource resource;

	public Worker(WorkerId _id)
	{
		Init(_id);
	}
	
	public void Init(WorkerId _id)
	{
		Id = _id;
		workerData = DataManager.GetWorkerData((int)Id);
		spriteNameText = workerData.Image;
		nameText = LocalizationTool.GetText(string.Format("worker_name_{0}",(int)Id));
		// The localized description is a format string whose {0} is filled with the worker's
		// ConsumeFood value.
		descriptionText = string.Format(LocalizationTool.GetText(string.Format("worker_description_{0}",(int)_id)), workerData.ConsumeFood);
		
		ConsumeFoodSingleCount = workerData.ConsumeFood;
	}
	
	public WorkerId Id{get{return id;}set{id=value;}}
}
