namespace ZenbeFen.FdiDtm.FdiLayer 
{    
}
